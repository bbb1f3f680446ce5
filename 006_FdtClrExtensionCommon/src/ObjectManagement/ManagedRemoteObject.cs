using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Fdt.ClrExtension.Common.Messages;

namespace Fdt.ClrExtension.Common.ObjectManagement
{
   /// <summary>
   /// A surrogate for a remote instance.
   /// </summary>
   class ManagedRemoteObject : ManagedObject
   {
       #region Constructors

      public ManagedRemoteObject(ObjectReference objectReference, Object remoteProxy)
         : base(objectReference)
      {
         // Held weakly so this entry does not keep the proxy alive. RemoteProxy returns null once
         // the proxy has been collected.
         _remoteProxyRef = new WeakReference(remoteProxy);
         // The text is fixed at construction because the proxy may be collected later, for example
         // "Remote Object of type X (#1234)".
         _toString = String.Format(CultureInfo.InvariantCulture, "Remote Object of type {0} (#{1})", remoteProxy.GetType().FullName, remoteProxy.GetHashCode());
      }

       #endregion


       #region Fields

      readonly WeakReference _remoteProxyRef;
      readonly String _toString;

       #endregion


       #region Properties

      /// <summary>
      /// The remote proxy instance itself.
      /// </summary>
      public Object RemoteProxy
      {
         get
         {
            return _remoteProxyRef.Target;
         }
      }


      /// <summary>
      /// Indicates, if this object is still valid.
      /// </summary>
      public Boolean IsAlive
      {
         // A true result can go stale right away; read RemoteProxy and check it for null instead.
         get
         {
            return _remoteProxyRef.IsAlive;
         }
      }

       #endregion


       #region Methods

      public override String ToString()
      {
         return _toString;
      }

      /// <returns>
      /// Returns the contained proxy instance.
      /// </returns>
      public override object GetObject()
      {
         return RemoteProxy;
      }

       #endregion

   }
}
