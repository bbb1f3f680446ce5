namespace MiroMex.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Main property information of an Object
    /// </summary>
    public class ObjectPropertyBase : DataModelBase
    {
        #region private member variable
        private string m_strObjectName_;
        private string m_strObjectType_;
        private DateTime m_dtObjectModfiedDateTime_;
        private DateTime m_dtRegistratedDateTime_;
        private string m_strObjectSupportModelList_;
        private ESVNSTATUS m_objectStatus_;
        private ObservableCollection<UserDefinedTag> m_userDefinedTagList_ = new ObservableCollection<UserDefinedTag>();
        private ObservableCollection<ObjectPropertyBase> m_objectPropertyBaseList_ = new ObservableCollection<ObjectPropertyBase>();
        private bool m_bIsSelected_;
        private ObservableCollection<RelationItem> m_relationItemList_ = new ObservableCollection<RelationItem>();
        private ObservableCollection<OutLineInfo> m_objectPropertyOutLineInfoList_ = new ObservableCollection<OutLineInfo>();
        private ObservableCollection<Feature> m_featureList_ = new ObservableCollection<Feature>();
        private ObservableCollection<string> m_strImageList_ = new ObservableCollection<string>();
        #endregion

        /// <summary>
        /// Collections that are null stay null on the copy instead of becoming empty. Each element
        /// is deep-copied, except ImageList, whose strings are simply copied into a new collection.
        /// </summary>
        public ObjectPropertyBase DeepCopy()
        {
            return new ObjectPropertyBase
            {
                ObjectID = ObjectID,
                ObjectName = this.ObjectName,
                ObjectType = this.ObjectType,
                ObjectModfiedDateTime = this.ObjectModfiedDateTime,
                UserDefinedTagList = this.UserDefinedTagList != null ?
                                    new ObservableCollection<UserDefinedTag>(this.UserDefinedTagList.Select(item => item.DeepCopy(null)))
                                    : null,
                RegistratedDateTime = this.RegistratedDateTime,
                ObjectSupportModelList = this.ObjectSupportModelList,
                ObjectStatus = this.ObjectStatus,
                ObjectPropertyBaseChildren = this.ObjectPropertyBaseChildren != null ?
                                             new ObservableCollection<ObjectPropertyBase>(this.ObjectPropertyBaseChildren.Select(item => item.DeepCopy()))
                                             : null,

                RelationItemList = this.RelationItemList != null ?
                                 this.RelationItemList.Select(item => item.DeepCopy()).ToList()
                                 : null,
                IsSelected = this.IsSelected,
                OutLineList = this.OutLineList != null ?
                              new ObservableCollection<OutLineInfo>(this.OutLineList.Select(item => item.DeepCopy()))
                              : null,
                FeatureList = this.FeatureList != null ?
                              new ObservableCollection<Feature>(this.FeatureList.Select(item => item.DeepCopy()))
                              : null,
                ImageList = this.ImageList != null ?
                            new ObservableCollection<string>(this.ImageList.ToList())
                            : null,
                ObjectPropertyDetail = this.ObjectPropertyDetail != null ?
                                       this.ObjectPropertyDetail.DeepCopy()
                                       : null,
                CutStatus = this.CutStatus,
                DeleteFlg = this.DeleteFlg
            };
        }

        #region property

        /// <summary>
        /// Gets or sets ObjectID (archive object ID for the object)
        /// </summary>
        public int ObjectID { get; set; }

        /// <summary>
        /// Gets or sets ObjectName (object name)
        /// </summary>
        public string ObjectName
        {
            get
            {
                return this.m_strObjectName_;
            }

            set
            {
                this.m_strObjectName_ = value;
                this.RaisePropertyChanged("ObjectName");
            }
        }

        /// <summary>
        /// Gets or sets ObjectType (object type)
        /// </summary>
        public string ObjectType
        {
            get
            {
                return this.m_strObjectType_;
            }

            set
            {
                this.m_strObjectType_ = value;
                this.RaisePropertyChanged("ObjectType");
            }
        }

        /// <summary>
        /// Gets or sets ObjectModfiedDateTime (update date-time for the object)
        /// </summary>
        public DateTime ObjectModfiedDateTime
        {
            get
            {
                return this.m_dtObjectModfiedDateTime_;
            }

            set
            {
                this.m_dtObjectModfiedDateTime_ = value;
                this.RaisePropertyChanged("ObjectModfiedDateTime");
            }
        }

        /// <summary>
        /// Gets or sets UserDefinedTagList (information of tags used in the object)
        /// </summary>
        public ObservableCollection<UserDefinedTag> UserDefinedTagList
        {
            get
            {
                return this.m_userDefinedTagList_;
            }

            set
            {
                this.m_userDefinedTagList_ = value;
                this.RaisePropertyChanged("UserDefinedTagList");
            }
        }

        /// <summary>
        /// Gets or sets RegistratedDateTime (registered date-time of the object)
        /// </summary>
        public DateTime RegistratedDateTime
        {
            get
            {
                return this.m_dtRegistratedDateTime_;
            }

            set
            {
                this.m_dtRegistratedDateTime_ = value;
                this.RaisePropertyChanged("RegistratedDateTime");
            }
        }

        /// <summary>
        /// Gets or sets ObjectSupportModelList (the support model of the object (Linux, Windows OS etc.))
        /// </summary>
        public string ObjectSupportModelList
        {
            get
            {
                return this.m_strObjectSupportModelList_;
            }

            set
            {
                this.m_strObjectSupportModelList_ = value;
                this.RaisePropertyChanged("ObjectSupportModelList");
            }
        }

        /// <summary>
        /// Gets or sets ObjectStatus (released flag of the object)
        /// </summary>
        public ESVNSTATUS ObjectStatus
        {
            get
            {
                return this.m_objectStatus_;
            }

            set
            {
                this.m_objectStatus_ = value;
                this.RaisePropertyChanged("ObjectStatus");
            }
        }

        /// <summary>
        /// Gets or sets ObjectPropertyBaseChildren (the list of child object in the object)
        /// </summary>
        public ObservableCollection<ObjectPropertyBase> ObjectPropertyBaseChildren
        {
            get
            {
                return this.m_objectPropertyBaseList_;
            }

            set
            {
                this.m_objectPropertyBaseList_ = value;
                this.RaisePropertyChanged("ObjectPropertyBaseChildren");
            }
        }

        /// <summary>
        /// Gets or sets RelationItemList (list of the related object)
        /// </summary>
        public List<RelationItem> RelationItemList { get; set; }

        /// <summary>
        /// Gets or sets IsSelected (whether the object has been selected in the result list view)
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.m_bIsSelected_;
            }

            set
            {
                this.m_bIsSelected_ = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets or sets OutLineList (the list of object outline information)
        /// </summary>
        public ObservableCollection<OutLineInfo> OutLineList
        {
            get
            {
                return this.m_objectPropertyOutLineInfoList_;
            }

            set
            {
                this.m_objectPropertyOutLineInfoList_ = value;
                this.RaisePropertyChanged("OutLineList");
            }
        }

        /// <summary>
        /// Gets or sets FeatureList (the list of property information for the object)
        /// </summary>
        public ObservableCollection<Feature> FeatureList
        {
            get
            {
                return this.m_featureList_;
            }

            set
            {
                this.m_featureList_ = value;
                this.RaisePropertyChanged("FeatureList");
            }
        }

        /// <summary>
        /// Gets or sets ImageList (list of the file path of the images used in the object)
        /// </summary>
        public ObservableCollection<string> ImageList
        {
            get
            {
                return this.m_strImageList_;
            }

            set
            {
                this.m_strImageList_ = value;
                this.RaisePropertyChanged("ImageList");
            }
        }

        /// <summary>
        /// Gets or sets ObjectPropertyDetail (the detailed object property information)
        /// </summary>
        public ObjectPropertyDetail ObjectPropertyDetail { get; set; }

        /// <summary>
        /// Gets or sets CutStatus (cutting flag of the object)
        /// </summary>
        public ECUTSTATUS CutStatus { get; set; }

        /// <summary>
        /// Gets or sets DeleteFlg (deletion flag of the object)
        /// </summary>
        public bool DeleteFlg { get; set; }
        #endregion
    }
}
