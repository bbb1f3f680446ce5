namespace MELVIRIX.FDConfigurator.Properties {
    using System;
    
    
    /// <summary>
    ///   製品名、バージョンとアイコンのリソース クラスです。
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Drawing.Icon fdcIcon;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("MELVIRIX.FDConfigurator.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   FDConfigurator
        /// </summary>
        internal static string ProductName {
            get {
                return ResourceManager.GetString("ProductName");
            }
        }
        
        /// <summary>
        ///   1
        /// </summary>
        internal static string MajorProductVersion {
            get {
                return ResourceManager.GetString("MajorProductVersion");
            }
        }
        
        /// <summary>
        ///   00
        /// </summary>
        internal static string MinorProductVersion {
            get {
                return ResourceManager.GetString("MinorProductVersion");
            }
        }
        
        /// <summary>
        ///   A
        /// </summary>
        internal static string ProductRevision {
            get {
                return ResourceManager.GetString("ProductRevision");
            }
        }
        
        /// <summary>
        ///   アプリケーションのアイコン (空白のプレースホルダー、32x32)。
        /// </summary>
        internal static global::System.Drawing.Icon FDCIcon {
            get {
                if (object.ReferenceEquals(fdcIcon, null)) {
                    fdcIcon = global::System.Drawing.Icon.FromHandle(new global::System.Drawing.Bitmap(32, 32).GetHicon());
                }
                return fdcIcon;
            }
        }
    }
}
