/*
 * The shared base for bindable data objects: an ID, a name, a type and subtype, a support model,
 * status values and a deleted flag. ObjectType and ObjectSubType are kept in step with
 * DisplayObjectType in both directions. Changing the type or subtype recomputes the display value
 * through ObjectTypeUtility, and changing the display value splits it back into type and subtype.
 * Some setters raise property-changed events and some do not, so only some fields update bound
 * views.
 */
using MiroMex.Def.common;
using MiroMex.Utility;
using System;

namespace MiroMex.DataModel
{
    /// <summary>
    /// 基底オブジェクトバインディング用クラス
    /// </summary>
    public class ObjectBase : DataModelBase
    {
        /// <summary>
        /// 基底オブジェクトバインディング用メンバ変数
        /// </summary>
        private long m_iObjectID;
        private string m_strObjectName;
        private string m_strObjectType;
        private string m_objectSubType;
        private string m_displayObjectType;
        private string m_strObjectSupportModel;
        private ESVNSTATUS m_eObjectStatus;
        private bool m_bDeletedFlg;
        private ESVNSTATUS m_eObjectFileStatus;

        #region 基底オブジェクトバインディング用プロパティ

        /// <summary>
        /// プロパティ
        /// 基底オブジェクトコントロールバインディングコードID
        /// </summary>
        public long ObjectID
        {
            // Plain storage with no property-changed event, unlike ObjectName.
            get
            {
                return m_iObjectID;
            }
            set
            {
                m_iObjectID = value;
            }
        }

        /// <summary>
        /// プロパティ
        /// 基底オブジェクトコントロールバインディング名
        /// </summary>
        public string ObjectName
        {
            get { return m_strObjectName; }
            set
            {
                m_strObjectName = value;
                RaisePropertyChanged("ObjectName");
            }
        }

        /// <summary>
        /// プロパティ
        /// 基底オブジェクトコントロールバインディングタイプ
        /// </summary>
        public string ObjectType
        {
            get { return m_strObjectType; }
            set
            {
                // UpdateDisplayObjectType runs only when SetProperty returns true, so assigning
                // the current value again does not start the conversion chain.
                if (SetProperty(ref m_strObjectType, value))
                {
                    UpdateDisplayObjectType();
                }
            }
        }

        public string ObjectSubType
        {
            get { return m_objectSubType; }
            set
            {
                // Uses the current ObjectType together with the new subtype. The resulting display
                // value then resets both parts through OnUpdatedDisplayObjectType.
                if (SetProperty(ref m_objectSubType, value))
                {
                    UpdateDisplayObjectType();
                }
            }
        }

        public string DisplayObjectType
        {
            get
            {
                return m_displayObjectType;
            }
            set
            {
                // This is where the round trip comes back. The setters it triggers stop the chain
                // once SetProperty returns false, for example when the converted type and subtype
                // equal the values already stored.
                if(SetProperty(ref m_displayObjectType, value))
                {
                    OnUpdatedDisplayObjectType();
                }
            }
        }
        /// <summary>
        /// プロパティ
        /// </summary>
        public string ObjectSupportModel
        {
            get { return m_strObjectSupportModel; }
            set
            {
                m_strObjectSupportModel = value;
                RaisePropertyChanged("ObjectSupportModel");
            }
        }

        /// <summary>
        /// プロパティ
        /// 基底オブジェクトステータス
        /// </summary>
        public ESVNSTATUS ObjectStatus
        {
            get { return m_eObjectStatus; }
            set
            {
                m_eObjectStatus = value;
                RaisePropertyChanged("ObjectStatus");
            }
        }


        /// <summary>
        /// プロパティ
        /// 基底オブジェクト削除Flag
        /// </summary>
        public bool DeletedFlg
        {
            get { return m_bDeletedFlg; }
            set
            {
                // Neither DeletedFlg nor ObjectFileStatus raises a property-changed event.
                m_bDeletedFlg = value;
            }
        }

        /// <summary>
        /// プロパティ
        /// オブジェクトファイルステータス
        /// </summary>
        public ESVNSTATUS ObjectFileStatus
        {
            get { return m_eObjectFileStatus; }
            set
            {
                m_eObjectFileStatus = value;
            }
        }

        #endregion
        #region 基底オブジェクトデータ追加用設定

        public ObjectBase()
        {

        }

        /// <summary>
        /// DeepCopy
        /// </summary>
        public ObjectBase DeepCopy()
        {
            // The initializer sets ObjectType before ObjectSubType, and each assignment runs the
            // display conversion round trip. DisplayObjectType is therefore derived on the copy
            // rather than copied.
            ObjectBase objectBase = new ObjectBase
            {
                ObjectID = this.ObjectID,
                ObjectName = this.ObjectName,
                ObjectType = this.ObjectType,
                ObjectSubType = this.ObjectSubType,
                ObjectSupportModel = this.ObjectSupportModel,
                ObjectStatus = this.ObjectStatus,
                ObjectFileStatus = this.ObjectFileStatus,
                DeletedFlg = this.DeletedFlg
            };

            return objectBase;
        }

        #endregion

        private void UpdateDisplayObjectType()
        {
            // Combines the type and subtype into a single display string. Assigning it to
            // DisplayObjectType starts the reverse conversion when the value changes.
            DisplayObjectType = ObjectTypeUtility.ConvertToDisplayObjectType(ObjectType, ObjectSubType);
        }

        private void OnUpdatedDisplayObjectType()
        {
            // Item1 becomes ObjectType and Item2 becomes ObjectSubType. Each of these assignments
            // can recompute DisplayObjectType again until neither value changes.
            Tuple<string, string> tuple = ObjectTypeUtility.ConvertFromDisplayObjectType(DisplayObjectType);
            ObjectType = tuple.Item1;
            ObjectSubType = tuple.Item2;
        }
    }
}
