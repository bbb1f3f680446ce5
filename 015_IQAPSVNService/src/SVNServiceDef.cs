/*
 * Holds the constants shared by the SVN service for the default account, the repository path
 * format and the location of the password file.
 */
namespace IQAPSVNService
{
    class SVNServiceDef
    {
        /// <summary>
        /// // SVN Default
        /// </summary>
        internal const string SVNSERVICE_DEFAULT_USERID = "MAPUSER";
	    internal const string SVNSERVICE_FORMAT_REPOSITORYPATH = "https://{0}:{1}/svn/fenreVia{2}";
	    internal const int DEFAULT_REPOSITORYID = 1;

		internal const int SVNSERVICE_DISCONNECTED                  = 0x0B23CD;	// 730061

        internal const string PASSWORD_FILE_RELATIVE_PATH = @"ELVIVIA\iQAppPortal\Data\Client\iQAppPortal.txt";
        /// <summary>
        /// The index is zero-based, so this selects the fifth line of the file.
        /// </summary>
        internal const int SVN_PASSWORD_LINE=4;
        internal const int SVN_PASSWORD_LENGTH=8;
    }
}
