namespace MiroMex.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using MiroMex.Def;
    using MiroMex.Utility;

    /// <summary>
    /// Object that inherits
    /// ObjectBase
    /// It adds properties to ObjectBase.
    /// </summary>
    public class ObjectOutline : ObjectBase
    {
        #region private member variable
        // Change date-time of an object
        private DateTime m_dtObjectModifiedDateTime;

        // Tags used in the object
        private ObservableCollection<UseTagDetail> m_ocUseTagDetail = new ObservableCollection<UseTagDetail>();

        // Register date-time of an object
        private DateTime m_dtRegistratedDateTime;

        // Child object
        private ObservableCollection<ObjectOutline> m_ocObjectOutlineChildren = new ObservableCollection<ObjectOutline>();

        // Object editing status
        private OriginalEditInfo m_oeOriginalEditInfo;

        // Working folder path
        private List<string> m_strWorkAreaPath = new List<string>();

        // File path in workspace
        private List<string> m_strFilePathList = new List<string>();

        // The path to file in workspace folder. If already exists, the file is checked in.
        private string m_strBaseObjectFilePath;

        // The path to files in workspace folder. If already exists, the file is checked in.
        private List<string> m_strBaseFilePathList = new List<string>();

        // Relative path of the object
        private string m_strObjectRelativePath;

        // File settings for the object
        private common.EFILECONFIG m_eFileConfig;
        #endregion

        /// <summary>
        /// DeepCopy
        /// Copy the instance.
        /// </summary>
        /// <returns>
        /// Copied ObjectOutline information
        /// </returns>
        public ObjectOutline DeepCopy()
        {
            // The copy is a fresh object graph: tag details and child outlines are deep-copied one
            // by one, and the string lists get new List instances, so adding or removing paths on
            // the copy leaves this instance untouched. If a property is added to ObjectOutline, it
            // has to be added here too, or the copy silently keeps the type default.
            return new ObjectOutline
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

                // Parent object deletion flag
                DeletedFlg = this.DeletedFlg,

                // Parent object file status
                ObjectFileStatus = this.ObjectFileStatus,

                // Parent object changed date
                ObjectModifiedDateTime = this.ObjectModifiedDateTime,

                // Tag information used in parent object
                UseTagDetail = new ObservableCollection<UseTagDetail>(this.UseTagDetail.Select(c => c.DeepCopy())),

                // Parent object registered date
                RegistratedDateTime = this.RegistratedDateTime,

                // Child object
                ObjectOutlineChildren = new ObservableCollection<ObjectOutline>(this.ObjectOutlineChildren.Select(c => c.DeepCopy()).ToList()),

                // Parent object editing status
                OriginalEditInfo = this.OriginalEditInfo != null ?
                           this.OriginalEditInfo.DeepCopy()
                           : null,

                // Parent object working folder path
                WorkAreaPath = new List<string>(this.WorkAreaPath),

                // Path of file in the parent object workspace
                FilePathList = new List<string>(this.FilePathList),

                // The path to the object file
                BaseObjectFilePath = this.BaseObjectFilePath,

                // The path to the object files
                BaseFilePathList = new List<string>(this.BaseFilePathList),

                // Relative path of the object
                ObjectRelativePath = this.ObjectRelativePath,

                // File settings for the file
                FileConfiguration = this.FileConfiguration,
                BranchParentObjectID = this.BranchParentObjectID,
                BranchParentRevision = this.BranchParentRevision,
                BranchRootObjectID = this.BranchRootObjectID,
                AddedRevision = this.AddedRevision,
                DeletedRevision = this.DeletedRevision
            };
        }

        /// <summary>
        /// IsMatchRegistratedDateTime
        /// Check if the registered day is between the start date and the end day
        /// </summary>
        /// <param name="From">
        /// Start date
        /// </param>
        /// <param name="To">
        /// End date
        /// </param>
        /// <returns>
        /// true: Registered day is between the start date and the end date
        /// false: Registered day is not between the start date and the end date
        /// </returns>
        public bool IsMatchRegistratedDateTime(string From, string To)
        {
            // The parsed value is thrown away. TryParse is used only as a guard, so that
            // Convert.ToDateTime below cannot throw on bad input.
            DateTime dummy;

            // An empty bound counts as open. With From and To both empty, every object matches. A
            // null bound is not string.Empty, so it goes on to TryParse, which fails and makes the
            // method return false.
            bool resultFrom = true;
            // From is compared as parsed. A date without a time means midnight, so "2020/01/05"
            // includes the whole of that day from 00:00:00.
            if (From != string.Empty)
            {
                // Check whether the string is able to be converted to DateTime
                if (!DateTime.TryParse(From, out dummy))
                {
                    // Any unparseable bound rejects the object outright, even if the other bound
                    // would match.
                    return false;
                }

                // If there is not day, create start day of registration
                resultFrom = this.RegistratedDateTime >= Convert.ToDateTime(From);
            }

            // The upper bound is widened to the last millisecond of its day, so To = "2020/01/05"
            // still matches an object registered at 2020/01/05 18:30. The time part of To, if any,
            // is dropped.
            bool resultTo = true;
            if (To != string.Empty)
            {
                // Check whether the string is able to be converted to DateTime
                if (!DateTime.TryParse(To, out dummy))
                {
                    return false;
                }

                // If there is not day, create end day of registration
                resultTo = this.RegistratedDateTime <= ConvertToLastTimeOfTheDay(To);
            }

            // Both bounds are inclusive. If From is later than To, nothing can match.
            return resultFrom && resultTo;
        }

        /// <summary>
        /// IsMatchModifiedDateTime
        /// Check whether the update date is between the start date and the end date
        /// </summary>
        /// <param name="From">
        /// Start date
        /// </param>
        /// <param name="To">
        /// End date
        /// </param>
        /// <returns>
        /// true: Update date is between the start date and the end date
        /// false: Update date is not between the start date and the end date
        /// </returns>
        public bool IsMatchModifiedDateTime(string From, string To)
        {
            // It follows the same rules as IsMatchRegistratedDateTime, but tests
            // ObjectModifiedDateTime. The parsed value is discarded; TryParse only guards
            // Convert.ToDateTime.
            DateTime dummy;

            // An empty bound is open. A null bound fails TryParse, so the method returns false.
            bool resultFrom = true;
            if (From != string.Empty)
            {
                // Check whether the string is able to be converted to DateTime
                if (!DateTime.TryParse(From, out dummy))
                {
                    return false;
                }

                // If there is not day, create start day of update
                resultFrom = this.ObjectModifiedDateTime >= Convert.ToDateTime(From);
            }

            // An empty To leaves the range open upward.
            bool resultTo = true;
            if (To != string.Empty)
            {
                // Check whether the string is able to be converted to DateTime
                if (!DateTime.TryParse(To, out dummy))
                {
                    // An unparseable To rejects the object even when From matched.
                    return false;
                }

                // If there is not day, create end day of update
                resultTo = this.ObjectModifiedDateTime <= ConvertToLastTimeOfTheDay(To);
            }

            // Both bounds are inclusive. To covers its whole day, up to 23:59:59.999.
            return resultFrom && resultTo;
        }

        /// <summary>
        /// ConvertToLastTimeOfTheDay
        /// End day + 23:59:59.999 convert
        /// </summary>
        /// <param name="s">
        /// Day to convert
        /// </param>
        /// <returns>
        /// Converted day
        /// </returns>
        private static DateTime ConvertToLastTimeOfTheDay(string s)
        {
            // Convert.ToDateTime throws on unparseable input. Callers run TryParse on the same
            // string first.
            DateTime convertDateTime = Convert.ToDateTime(s);
            // DateTime.MaxValue supplies 23, 59, 59 and 999. For example, "2020/01/05 08:00"
            // becomes 2020/01/05 23:59:59.999. Ticks below one millisecond are not set, so a time
            // in the final sub-millisecond of the day is still later than this bound.
            return new DateTime(
                convertDateTime.Year,
                convertDateTime.Month,
                convertDateTime.Day,
                DateTime.MaxValue.Hour,
                DateTime.MaxValue.Minute,
                DateTime.MaxValue.Second,
                DateTime.MaxValue.Millisecond);
        }

        /// <summary>
        /// SortUseTagDetail
        /// Sort the information of the tags used in the object.
        /// </summary>
        /// <returns>
        /// true: Sorted, or nothing to sort
        /// false: Sorting failed
        /// </returns>
        public bool SortUseTagDetail()
        {
            // A null or empty tag list counts as success, and the property is left as it is: it is
            // neither replaced nor set to a new collection.
            if (this.UseTagDetail == null || !this.UseTagDetail.Any())
            {
                return true;
            }

            // Any exception from sorting is swallowed and reported as false. In that case
            // UseTagDetail keeps its old, unsorted collection.
            try
            {
                // The property is given a new collection rather than being sorted in place. This
                // raises PropertyChanged for UseTagDetail, and anyone holding the old collection
                // does not see the new order.
                this.UseTagDetail = CollectionUtility.ToObservableCollection(ObjectUtility.SortUseTagDetail(this.UseTagDetail));
                return true;
            }
            catch
            {
                return false;
            }
        }
 
        #region property

        /// <summary>
        /// Gets GetFolderName (folder name of object)
        /// </summary>
        /// <returns>object folder name (string)</returns>
        public string GetFolderName()
        {
            // Null, empty or whitespace-only paths give an empty string.
            if (!string.IsNullOrWhiteSpace(this.ObjectRelativePath))
            {
                // Only the backslash is treated as a separator, so a path written with forward
                // slashes comes back whole. A path that starts with a backslash gives an empty
                // first segment.
                return this.ObjectRelativePath.Split('\\').First();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets ObjectModifiedDateTime (changed date of the object)
        /// </summary>
        public DateTime ObjectModifiedDateTime
        {
            get
            {
                return this.m_dtObjectModifiedDateTime;
            }

            set
            {
                this.m_dtObjectModifiedDateTime = value;
                this.RaisePropertyChanged("ObjectModifiedDateTime");
            }
        }

        /// <summary>
        /// Gets or sets UseTagDetail (information of the tags used)
        /// </summary>
        public ObservableCollection<UseTagDetail> UseTagDetail
        {
            get
            {
                return this.m_ocUseTagDetail;
            }

            set
            {
                this.m_ocUseTagDetail = value;
                this.RaisePropertyChanged("UseTagDetail");
            }
        }

        /// <summary>
        /// Gets or sets RegstratedDateTime (registered date of the object)
        /// </summary>
        public DateTime RegistratedDateTime
        {
            get
            {
                return this.m_dtRegistratedDateTime;
            }

            set
            {
                this.m_dtRegistratedDateTime = value;
                this.RaisePropertyChanged("RegistratedDateTime");
            }
        }

        /// <summary>
        /// Gets or sets ObjectOutlineChildren (Child object)
        /// </summary>
        public ObservableCollection<ObjectOutline> ObjectOutlineChildren
        {
            get
            {
                return this.m_ocObjectOutlineChildren;
            }

            // Unlike UseTagDetail, this setter raises no PropertyChanged. The same holds for the
            // path and configuration setters below. Null can be assigned here, and DeepCopy then
            // throws on this collection.
            set
            {
                this.m_ocObjectOutlineChildren = value;
            }
        }

        /// <summary>
        /// Gets or sets OriginalEditInfo (editing status of the object)
        /// </summary>
        public OriginalEditInfo OriginalEditInfo
        {
            get
            {
                return this.m_oeOriginalEditInfo;
            }

            set
            {
                this.m_oeOriginalEditInfo = value;
            }
        }

        /// <summary>
        /// Gets or sets WorkAreaPath (working folder path)
        /// </summary>
        public List<string> WorkAreaPath
        {
            get
            {
                return this.m_strWorkAreaPath;
            }

            set
            {
                this.m_strWorkAreaPath = value;
            }
        }

        /// <summary>
        /// Gets or sets FilePathList (object file path)
        /// </summary>
        public List<string> FilePathList
        {
            get
            {
                return this.m_strFilePathList;
            }

            set
            {
                this.m_strFilePathList = value;
            }
        }

        /// <summary>
        /// Gets or sets BaseObjectFilePath (file path to file in the workspace folder)
        /// </summary>
        public string BaseObjectFilePath
        {
            get
            {
                return this.m_strBaseObjectFilePath;
            }

            set
            {
                this.m_strBaseObjectFilePath = value;
            }
        }

        /// <summary>
        /// Gets or sets BaseFilePathList (file path to file in the workspace folder)
        /// </summary>
        public List<string> BaseFilePathList
        {
            get
            {
                return this.m_strBaseFilePathList;
            }

            set
            {
                this.m_strBaseFilePathList = value;
            }
        }

        /// <summary>
        /// Gets or sets ObjectRelativePath (relative path of the object)
        /// </summary>
        public string ObjectRelativePath
        {
            get
            {
                return this.m_strObjectRelativePath;
            }

            set
            {
                this.m_strObjectRelativePath = value;
            }
        }

        /// <summary>
        /// Gets or sets FileConfiguration (file setting of the object)
        /// </summary>
        public common.EFILECONFIG FileConfiguration
        {
            get
            {
                return this.m_eFileConfig;
            }

            set
            {
                this.m_eFileConfig = value;
            }
        }

        /// <summary>
        /// Gets or sets BranchParentObjectID (parent ObjectID of a branch)
        /// </summary>
        public long BranchParentObjectID { get; set; }

        /// <summary>
        /// Gets or sets BranchParentRevision (parent revision of a branch)
        /// </summary>
        public long BranchParentRevision { get; set; }

        /// <summary>
        /// Gets or sets BranchRootObjectID (root ObjectID of a branch)
        /// </summary>
        public long BranchRootObjectID { get; set; }

        /// <summary>
        /// Gets or sets AddedRevision (revision in which the object was added)
        /// </summary>
        public long AddedRevision { get; set; }

        /// <summary>
        /// Gets or sets DeletedRevision (revision in which the object was deleted)
        /// </summary>
        public long DeletedRevision { get; set; }

        #endregion
    }
}
