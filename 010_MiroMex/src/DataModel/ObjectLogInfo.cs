namespace MiroMex.DataModel
{
    using System;
    using System.Collections.Generic;

    using MiroMex.Utility;

    /// <summary>
    /// Save the log information of the object
    /// </summary>
    public class ObjectLogInfo
    {
        /// <summary>
        /// Gets or sets the update number
        /// </summary>
        public long UpdateNo { get; set; }

        /// <summary>
        /// Gets or sets the revision
        /// </summary>
        public long Revision { get; set; }

        /// <summary>
        /// Gets or sets Time (the date of commit)
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets or sets Action (information which controls the application such as "modified", "added" or "deleted", done to the object)
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Gets or sets LogMessage (the log message at the time of commit)
        /// </summary>
        public string LogMessage { get; set; }

        /// <summary>
        /// Gets or sets Path (path of repository)
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets FileChangePath (information on the path when controling moving and copying of file)
        /// </summary>
        public List<string> FileChangePath { get; set; }

        /// <summary>
        /// Gets or sets IsFolderRenamedLog (information whether the folder was renamed)
        /// </summary>
        public bool IsFolderRenamedLog { get; set; }

        /// <summary>
        /// Gets LogMessageStraight (LogMessage in one line)
        /// </summary>
        public string LogMessageStraight
        {
            get
            {
                // A null message gives an empty string. Only Environment.NewLine is replaced, so a
                // message with bare "\n" line endings keeps them on a platform whose NewLine is
                // "\r\n".
                return StringUtility.ValueOrEmpty(this.LogMessage).Replace(Environment.NewLine, " ");
            }
        }

        /// <summary>
        /// Gets or sets IsCurrentRevision (check whether the revision is the current revision)
        /// </summary>
        public bool IsCurrentRevision { get; set; }
    }
}
