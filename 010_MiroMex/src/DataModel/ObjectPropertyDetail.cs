/*
 * Holds the descriptive metadata of one object and its tag file (versions, dates, file name and
 * size, author, reference URLs, remarks, related items) as a data-contract model built on
 * DataModelBase. The tag-file fields and Language are plain auto-properties. The object fields
 * keep private backing fields that carry [DataMember] and are exposed through properties whose
 * setters call RaisePropertyChanged. DeepCopy builds an independent instance by copying each value
 * and rebuilding both lists element by element.
 */
using MiroMex.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace MiroMex.DataModel
{
    /// <summary>
    /// オブジェクトプロパティ詳細情報
    /// </summary>
    [DataContract]
    public class ObjectPropertyDetail : DataModelBase
    {
        #region プロパティ
        /// <summary>
        /// タグファイルバージョン
        /// </summary>
        [DataMember]
        public string TagFileVersion { get; set; }

        /// <summary>
        /// 作成日時
        /// </summary>
        [DataMember]
        public DateTime TagFileCreateDateTime { get; set; }

        /// <summary>
        /// 編集日時
        /// </summary>
        [DataMember]
        public DateTime TagFileModifiedDateTime { get; set; }

        /// <summary>
        /// タグ規約のバージョン
        /// </summary>
        [DataMember]
        public string TagSpecVersion { get; set; }

        /// <summary>
        /// 言語
        /// </summary>
        [DataMember]
        public string Language { get; set; }

        /// <summary>
        /// オブジェクトのバージョン
        /// </summary>
        [DataMember]
        private string m_strObjectVersion_;

        /// <summary>
        /// The serializer reads and writes the backing field directly, so deserialization fills the
        /// value without going through this setter and raises no change notification.
        /// </summary>
        public string ObjectVersion
        {
            get { return m_strObjectVersion_;}
            set
            {
                // The field is assigned and the notification raised on every set, even when the
                // new value equals the old one.
                m_strObjectVersion_ = value; RaisePropertyChanged("ObjectVersion");
            }
        }

        /// <summary>
        /// オブジェクトの作成日時
        /// </summary>
        [DataMember]
        private DateTime m_dtObjectCreateDateTime_;
        public DateTime ObjectCreateDateTime
        {
            get { return m_dtObjectCreateDateTime_; }
            set
            {
                m_dtObjectCreateDateTime_ = value; RaisePropertyChanged("ObjectCreateDateTime");
            }
        }

        /// <summary>
        /// オブジェクトファイル名
        /// </summary>
        [DataMember]
        private string m_strObjectFileName_;
        public string ObjectFileName
        {
            get { return m_strObjectFileName_; }
            set
            {
                m_strObjectFileName_ = value; RaisePropertyChanged("ObjectFileName");
            }
        }

        /// <summary>
        /// オブジェクトファイルサイズ
        /// [kByte]単位
        /// </summary>
        [DataMember]
        private double m_dblObjectFileSize_;
        public double ObjectFileSize
        {
            get { return m_dblObjectFileSize_; }
            set
            {
                m_dblObjectFileSize_ = value; RaisePropertyChanged("ObjectFileSize");
            }
        }

        /// <summary>
        /// 作者
        /// </summary>
        [DataMember]
        private string m_strCreater_;

        public string Creater
        {
            get { return m_strCreater_; }
            set
            {
                m_strCreater_ = value; RaisePropertyChanged("Creater");
            }
        }


        /// <summary>
        /// 参照URL情報(個数分)
        /// </summary>
        [DataMember]
        private ObservableCollection<URLInfo> m_objectPropertyURLInfo_;

        /// <summary>
        /// The setter replaces the whole collection and notifies only for the property itself;
        /// adding or removing items is reported by ObservableCollection's own CollectionChanged
        /// event, not by this setter.
        /// </summary>
        public ObservableCollection<URLInfo> URLList
        {
            get { return m_objectPropertyURLInfo_; }
            set
            {
                m_objectPropertyURLInfo_ = value; RaisePropertyChanged("URLList");
            }
        }

        /// <summary>
        /// 備考
        /// </summary>
        [DataMember]
        private string m_strRemarks_;

        public string Remarks
        {
            get { return m_strRemarks_; }
            set
            {
                m_strRemarks_ = value; RaisePropertyChanged("Remarks"); 
            }
        }


        /// <summary>
        /// 関連オブジェクトリスト
        /// </summary>
        [DataMember]
        public List<RelationItem> RelationItemList { get; set; }

        #endregion

        #region メソッド
        /// <summary>
        /// ディープコピー
        /// </summary>
        public ObjectPropertyDetail DeepCopy()
        {
            // Strings are immutable, and DateTime and double are copied by value, so these members
            // are assigned as they are. Each list, when present, is rebuilt from the DeepCopy of
            // every element, so the copy shares no URLInfo or RelationItem with the source. A null
            // list stays null, and every element must be non-null because DeepCopy is called on
            // it. Assigning through the setters also raises a change notification on the new
            // object for each notifying property.
            return new ObjectPropertyDetail
            {
                TagFileVersion = this.TagFileVersion,
                TagFileCreateDateTime = this.TagFileCreateDateTime,
                TagFileModifiedDateTime = this.TagFileModifiedDateTime, 
				TagSpecVersion = this.TagSpecVersion,
				Language = this.Language,
				ObjectVersion = this.ObjectVersion,
				ObjectCreateDateTime = this.ObjectCreateDateTime,
                ObjectFileName = this.ObjectFileName,
                ObjectFileSize = this.ObjectFileSize,
                Creater = this.Creater,
                URLList = this.URLList != null ? new ObservableCollection<URLInfo>(from item in this.URLList select item.DeepCopy()) : null,
                Remarks = this.Remarks,
                RelationItemList = this.RelationItemList != null ? (from item in this.RelationItemList select item.DeepCopy()).ToList() : null
            };
        }
        #endregion 
    }
}
