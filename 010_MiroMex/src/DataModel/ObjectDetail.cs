namespace MiroMex.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using MiroMex.Def;

    /// <summary>
    /// Object detailed information
    /// It adds properties to ObjectOutline
    /// </summary>
    public class ObjectDetail : ObjectOutline
    {
        #region private member variable

        // Tag file version
        private string m_strTagFileVersion;

        // Tag file creation date
        private DateTime m_dtTagFileCreateDateTime;

        // Tag file modification day
        private DateTime m_dtTagFileModifiedDateTime;

        // Specification document version
        private string m_strTagSpecVersion;

        // Language
        private string m_strLanguage;

        // Object version
        private string m_strObjectVersion;

        // Creation date
        private DateTime m_dtObjectCreatedDateTime;

        // Object file name
        private string m_strObjectFileName;

        // File size of the object
        private long m_dblObjectFileSize;

        // Creator
        private string m_strCreator;

        // URL
        private ObservableCollection<string> m_ocURL = new ObservableCollection<string>();

        // Creator's comments
        private string m_strRemarks;

        // List of image file name
        private ObservableCollection<string> m_ocImageNameList = new ObservableCollection<string>();

        // Feature
        private List<Feature> m_lstFeature = new List<Feature>();

        // Outline
        private ObservableCollection<string> m_ocOutLine = new ObservableCollection<string>();

        // List of image
        private ObservableCollection<byte[]> m_ocImage = new ObservableCollection<byte[]>();

        // List of image file path
        private ObservableCollection<string> m_ocImagePathList = new ObservableCollection<string>();
        #endregion

        /// <summary>
        /// ObjectDetail()
        /// Constructor.
        /// </summary>
        public ObjectDetail()
        {
        }

        /// <summary>
        /// DeepCopy
        /// Copy the instance.
        /// </summary>
        /// <returns>
        /// Copied ObjectDetail information
        /// </returns>
        public ObjectDetail DeepCopy()
        {
            // Every ObjectOutline member is copied here by hand rather than through the base
            // DeepCopy. A property added to either class has to be added here as well.
            return new ObjectDetail
            {
                // Parent object ID
                ObjectID = this.ObjectID,

                // Parent object name
                ObjectName = this.ObjectName,

                // Parent object type
                ObjectType = this.ObjectType,

                // Parent object subtype
                ObjectSubType = this.ObjectSubType,

                // Parent object support model
                ObjectSupportModel = this.ObjectSupportModel,

                // Parent object status
                ObjectStatus = this.ObjectStatus,

                // Parent object delete flag
                DeletedFlg = this.DeletedFlg,

                // Parent object file status
                ObjectFileStatus = this.ObjectFileStatus,

                // Parent object modified date
                ObjectModifiedDateTime = this.ObjectModifiedDateTime,

                // Inherited parent object tag information
                UseTagDetail = this.UseTagDetail != null ?
                              new ObservableCollection<UseTagDetail>(this.UseTagDetail.Select(c => c.DeepCopy()))
                              : new ObservableCollection<UseTagDetail>(),

                // Parent object registered date
                RegistratedDateTime = this.RegistratedDateTime,

                // Child of the parent object
                ObjectOutlineChildren = this.ObjectOutlineChildren != null ?
                    new ObservableCollection<ObjectOutline>(this.ObjectOutlineChildren.Select(c => ((ObjectDetail)c).DeepCopy()).ToList()) // cast required!
                    : null,

                // Parent object edit status
                OriginalEditInfo = this.OriginalEditInfo != null ?
                     this.OriginalEditInfo.DeepCopy()
                     : null,

                // Parent object work folder path
                WorkAreaPath = new List<string>(this.WorkAreaPath),

                // Parent object file path
                FilePathList = new List<string>(this.FilePathList),

                // The path to the object file
                BaseObjectFilePath = this.BaseObjectFilePath,

                // The path to the object file
                BaseFilePathList = new List<string>(this.BaseFilePathList),

                // Tag file version of parent object tag sheet
                TagFileVersion = this.TagFileVersion,

                // Tag file creation date of parent object tag sheet
                TagFileCreateDateTime = this.TagFileCreateDateTime,

                // Tag file modified date of parent object tag sheet
                TagFileModifiedDateTime = this.TagFileModifiedDateTime,

                // Parent object specification document version
                TagSpecVersion = this.TagSpecVersion,

                // Parent object language
                Language = this.Language,

                // Version of object in tag sheet of parent object
                ObjectVersion = this.ObjectVersion,

                // Creation date of the tag file of parent object tag
                ObjectCreatedDateTime = this.ObjectCreatedDateTime,

                // Parent object object file name
                ObjectFileName = this.ObjectFileName,

                // Parent object object file size
                ObjectFileSize = this.ObjectFileSize,

                // Parent object creator
                Creator = this.Creator,

                // Parent object URL list
                URL = new ObservableCollection<string>(this.URL),

                // Parent object remarks
                Remarks = this.Remarks,

                // List of image file name of the parent object's tag sheet
                ImageNameList = new ObservableCollection<string>(this.ImageNameList),

                // List of image of the parent object in the tag sheet
                Image = new ObservableCollection<byte[]>(this.Image),

                // List of image file path of the parent object tag sheet
                ImagePathList = new ObservableCollection<string>(this.ImagePathList),

                // Feature of the parent object in Tag sheet
                Feature = this.Feature.Select(c => c.DeepCopy()).ToList(),

                // Outline in the parent object in Tag sheet
                OutLine = this.OutLine != null ? new ObservableCollection<string>(this.OutLine) : null,

                // Tag file modified date of Tag to Tag
                Tag2TagFileModifiedDateTime = this.Tag2TagFileModifiedDateTime,
                ObjectRelativePath = this.ObjectRelativePath,
                FileConfiguration = this.FileConfiguration,
                BranchParentObjectID = this.BranchParentObjectID,
                BranchParentRevision = this.BranchParentRevision,
                BranchRootObjectID = this.BranchRootObjectID,
                AddedRevision = this.AddedRevision,
                DeletedRevision = this.DeletedRevision
            };       
        }
 
        #region property

        /// <summary>
        /// Gets or sets TagFileVersion (version of tag file of tag sheet)
        /// </summary>
        public string TagFileVersion
        {
            get
            {
                return this.m_strTagFileVersion;
            }

            set
            {
                this.m_strTagFileVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets TagFileCreateDateTime (creation date of tag file of tag sheet)
        /// </summary>
        public DateTime TagFileCreateDateTime
        {
            get
            {
                return this.m_dtTagFileCreateDateTime;
            }

            set
            {
                this.m_dtTagFileCreateDateTime = value;
            }
        }

        /// <summary>
        /// Gets or sets TagFileModifiedDateTime (modified date of tag file of tag sheet)
        /// </summary>
        public DateTime TagFileModifiedDateTime
        {
            get
            {
                return this.m_dtTagFileModifiedDateTime;
            }

            set
            {
                this.m_dtTagFileModifiedDateTime = value;
            }
        }

        /// <summary>
        /// Gets or sets TagSpecVersion (specification document version of tag sheet)
        /// </summary>
        public string TagSpecVersion
        {
            get
            {
                return this.m_strTagSpecVersion;
            }

            set
            {
                this.m_strTagSpecVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets Language (language of tag sheet)
        /// </summary>
        public string Language
        {
            get
            {
                return this.m_strLanguage;
            }

            set
            {
                this.m_strLanguage = value;
            }
        }

        /// <summary>
        /// Gets or sets ObjectVersion (object version of tag sheet)
        /// </summary>
        public string ObjectVersion
        {
            get
            {
                return this.m_strObjectVersion;
            }

            set
            {
                this.m_strObjectVersion = value;
                this.RaisePropertyChanged("ObjectVersion");
            }
        }

        /// <summary>
        /// Gets or sets ObjectCreatedDateTime (creation date of object)
        /// </summary>
        public DateTime ObjectCreatedDateTime
        {
            get
            {
                return this.m_dtObjectCreatedDateTime;
            }

            set
            {
                this.m_dtObjectCreatedDateTime = value;
                this.RaisePropertyChanged("ObjectCreatedDateTime");
            }
        }

        /// <summary>
        /// Gets or sets ObjectFileName (file name of object of tag sheet)
        /// </summary>
        public string ObjectFileName
        {
            get
            {
                return this.m_strObjectFileName;
            }

            set
            {
                this.m_strObjectFileName = value;
                this.RaisePropertyChanged("ObjectFileName");
            }
        }

        /// <summary>
        /// Gets or sets ObjectFileSize (file size of object of tag sheet)
        /// </summary>
        public long ObjectFileSize
        {
            get
            {
                return this.m_dblObjectFileSize;
            }

            set
            {
                this.m_dblObjectFileSize = value;
                this.RaisePropertyChanged("ObjectFileSize");
            }
        }

        /// <summary>
        /// Gets or sets Creator (creator of object of tag sheet)
        /// </summary>
        public string Creator
        {
            get
            {
                return this.m_strCreator;
            }

            set
            {
                this.m_strCreator = value;
                // The event name passed here is "Creater", not "Creator". A binding that listens
                // for "Creator" gets no change notification.
                this.RaisePropertyChanged("Creater");
            }
        }

        /// <summary>
        /// Gets or sets URL (URL of object of tag sheet)
        /// </summary>
        public ObservableCollection<string> URL
        {
            get
            {
                return this.m_ocURL;
            }

            set
            {
                this.m_ocURL = value;
                this.RaisePropertyChanged("URL");
            }
        }

        /// <summary>
        /// Gets or sets Remarks (remarks of object of tag sheet)
        /// </summary>
        public string Remarks
        {
            get
            {
                return this.m_strRemarks;
            }

            set
            {
                this.m_strRemarks = value;
                this.RaisePropertyChanged("Remarks");
            }
        }

        /// <summary>
        /// Gets or sets ImageNameList (image file name list of object of tag sheet)
        /// </summary>
        public ObservableCollection<string> ImageNameList
        {
            get
            {
                return this.m_ocImageNameList;
            }

            set
            {
                this.m_ocImageNameList = value;
                this.RaisePropertyChanged("ImageNameList");
            }
        }

        /// <summary>
        /// Gets or sets Image (image list within the tag sheet of object)
        /// </summary>
        public ObservableCollection<byte[]> Image
        {
            get
            {
                return this.m_ocImage;
            }

            set
            {
                this.m_ocImage = value;
                this.RaisePropertyChanged("Image");
            }
        }

        /// <summary>
        /// Gets or sets ImagePathList (list of path of the image list within the tag sheet of object)
        /// </summary>
        public ObservableCollection<string> ImagePathList
        {
            get
            {
                return this.m_ocImagePathList;
            }

            set
            {
                this.m_ocImagePathList = value;
                this.RaisePropertyChanged("ImagePathList");
            }
        }

        /// <summary>
        /// Gets or sets Feature (list of description that indicates the adoption point of the technology of object in tag sheet)
        /// </summary>
        public List<Feature> Feature
        {
            get
            {
                return this.m_lstFeature;
            }

            set
            {
                this.m_lstFeature = value;
                this.RaisePropertyChanged("Feature");
            }
        }

        /// <summary>
        /// Gets or sets OutLine (list of description that outlines the contents of object in tag sheet)
        /// </summary>
        public ObservableCollection<string> OutLine
        {
            get
            {
                return this.m_ocOutLine;
            }

            set
            {
                this.m_ocOutLine = value;
                this.RaisePropertyChanged("OutLine");
            }
        }

        /// <summary>
        /// Gets or sets Tag2TagFileModifiedDateTime (tag file update date of Tag to Tag)
        /// </summary>
        public DateTime? Tag2TagFileModifiedDateTime { get; set; }

        #endregion
    }
}
