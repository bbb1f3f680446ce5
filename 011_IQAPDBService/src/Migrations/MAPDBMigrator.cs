/*
 * Upgrades one repository's database schema to a chosen version and reports the outcome as a uint
 * status code. MigrateDB picks an upgrade method by target. Each upgrade first checks the
 * connection with a timeout read from the startup connection-lifetime setting, or 2 if that
 * setting cannot be read. It then opens a migration context and runs its schema and data changes
 * in one transaction. The version-2 step runs only when the DB-information table is missing, and
 * the version-3 step only when the stored version is exactly 2.
 */
using MiroMex.Utility;
using IQAPDBService.DBContext;
using IQAPDBService.DataModel;
using IQAPSVNServerService;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace IQAPDBService.Migrations
{
    public class MAPDBMigrator
    {
        /// <summary>
        /// Result of comparing a target version with the stored version: Lower means the stored
        /// version is below the target, and Upper means it is above it.
        /// </summary>
        private enum IsMatchDBVersionResult
        {
            Error = 0,
            Match = 1,
            Lower = 2,
            Upper = 3
        }

        /// <summary>
        /// The numbers match the text kept under the "DBVersion" information row; Version1 is
        /// inferred from a missing information table, never read from a row.
        /// </summary>
        private enum DBVersion
        {
            Unknown = 0,
            Version1 = 1,
            Version2 = 2,
            Version3 = 3
        }

        /// <summary>
        /// These numbers are not the DBVersion numbers (DBVersion2 is 1 here); FirstVersion is no
        /// migration and MigrateDB rejects it.
        /// </summary>
        public enum EnMigrationTargets
        {
            FirstVersion = 0, DBVersion2 = 1, DBVersion3 = 2
        }

        #region ----- Vairables -----
        private const uint ReturnCodeParameter = 83886090u;
        private const uint ReturnCodeOK = 83886091u;
        private const uint ReturnCodeValueNG = 83886092u;
        private const uint ReturnCodeDBRangeUpper = 83886093u;
        private const uint ReturnCodeDBRange = 83886094u;

        /// <summary>
        /// Holds every comparison result except Match, so a found key means "abort with this code"
        /// and a missing key means "carry on with the upgrade".
        /// </summary>
        private readonly IReadOnlyDictionary<IsMatchDBVersionResult, uint> MatchDBVersionCodeDictionary = new Dictionary<IsMatchDBVersionResult, uint>()
        {
            { IsMatchDBVersionResult.Error, ReturnCodeValueNG },
            { IsMatchDBVersionResult.Lower, ReturnCodeDBRange },
            { IsMatchDBVersionResult.Upper, ReturnCodeDBRangeUpper },
        }.ToReadOnly();
        #endregion // ----- Vairables -----

        #region ----- Properties -----
        /// <summary>
        /// Port and RepositoryID are passed to every connection check and GetConnection call, so
        /// they pick the database each upgrade works on.
        /// </summary>
        public uint Port { get; set; }
        public uint RepositoryID { get; set; }
        #endregion // ----- Properties -----

        #region ----- Constructor -----
        public MAPDBMigrator(uint port, uint repositoryID)
        {
            Port = port;
            RepositoryID = repositoryID;
        }
        #endregion // ----- Constructor -----

        #region ----- Migration Method -----
        /// <summary>
        /// Any value other than the two upgrade targets, including undefined casts, returns
        /// ReturnCodeParameter without touching the database.
        /// </summary>
        public uint MigrateDB(EnMigrationTargets target)
        {
            switch (target)
            {
                case EnMigrationTargets.DBVersion2:
                    return DBUpgradeVersion2();

                case EnMigrationTargets.DBVersion3:
                    return DBUpgradeVersion3();

                case EnMigrationTargets.FirstVersion:
                default:
                    return ReturnCodeParameter;
            }
        }

        /// <summary>
        /// Returns ReturnCodeDBRangeUpper without changes when the information table already
        /// exists, ReturnCodeOK after a committed upgrade, and ReturnCodeValueNG on any failure.
        /// </summary>
        private uint DBUpgradeVersion2()
        {
            DBServiceManager mng = new DBServiceManager();
            uint retCode = ReturnCodeOK;
            uint migrationDBVersion2Timeout = 0;
            var isGetSetting = DBServiceManager.GetConnectionLifeTime("CONNECTIONLIFETIME_STARTUP", out migrationDBVersion2Timeout);
            uint maxConnectionTimeout = isGetSetting ? migrationDBVersion2Timeout : 2;
            // The code from CheckDBConnection is discarded; any failed check becomes
            // ReturnCodeValueNG.
            if (!mng.CheckDBConnection(this.Port, this.RepositoryID, out retCode, maxConnectionTimeout))
            {
                return ReturnCodeValueNG;
            }

            try
            {
                DbConnection conn = mng.GetConnection(this.Port, this.RepositoryID, maxConnectionTimeout);

                using (var context = new DBMigrationContext(conn))
                {
                    // Kept when the table already exists, so the method reports a database already
                    // at version 2 or later instead of success.
                    retCode = ReturnCodeDBRangeUpper;
                    var hasMappingDBInformationModelsTable = context.HasMappingTable<DBInformationModel>();

                    if (!hasMappingDBInformationModelsTable)
                    {
                        // Table creation, inserted rows and column additions share one
                        // transaction, so a failure part way leaves no half-upgraded schema.
                        using (var trans = context.Database.BeginTransaction())
                        {
                            try
                            {
                                String query;
                                // Create new Table

                                Entity2SQLGenerator<DBInformationModel> dbInformationModelsEntity = new Entity2SQLGenerator<DBInformationModel>();
                                query = dbInformationModelsEntity.GetCreateTableSQL();
                                if (!String.IsNullOrEmpty(query))
                                    context.Database.ExecuteSqlCommand(query);

                                // Create DB Information
                                ISVNServerServices service = new SVNServerServices();
                                long revision;
                                // Without the repository's latest revision the step fails and is
                                // rolled back.
                                if (!service.GetLastedRevision(this.RepositoryID, out revision))
                                {
                                    trans.Rollback();
                                    return ReturnCodeValueNG;
                                }


                                // Rows get fixed IDs 1 and 2, and "DBVersion" = "2" is the row
                                // that GetDBVersion and UpdateDBVersion later look up.
                                context.Set<DBInformationModel>().Add(new DBInformationModel() { ID = 1, InfoName = "DBVersion", InfoValue = "2" });
                                context.Set<DBInformationModel>().Add(new DBInformationModel() { ID = 2, InfoName = "SvnRevisionBeforeStep2", InfoValue = revision.ToString() });

                                // Alter Table
                                Entity2SQLGenerator<ObjectModel> ObjectEntity = new Entity2SQLGenerator<ObjectModel>();
                                // These names are handed to GetAddColumnsSQL, which builds the
                                // statement from the ObjectModel definition; an empty result skips
                                // the statement.
                                var objectColumnNames = new List<string>();
                                objectColumnNames.Add("BranchParentObjectID");
                                objectColumnNames.Add("BranchParentRevision");
                                objectColumnNames.Add("BranchRootObjectID");
                                objectColumnNames.Add("AddedRevision");
                                objectColumnNames.Add("DeletedRevision");
                                query = ObjectEntity.GetAddColumnsSQL(objectColumnNames);
                                if (!String.IsNullOrEmpty(query))
                                    context.Database.ExecuteSqlCommand(query);


                                Entity2SQLGenerator<ChangedNameHistoriesModel> changedNameHistoriesModelsEntity = new Entity2SQLGenerator<ChangedNameHistoriesModel>();
                                query = changedNameHistoriesModelsEntity.GetCreateTableSQL();
                                if (!String.IsNullOrEmpty(query))
                                    context.Database.ExecuteSqlCommand(query);

                                // SaveChanges runs before Commit so the inserted information rows
                                // belong to the same transaction as the schema changes.
                                context.SaveChanges();
                                trans.Commit();
                                retCode = ReturnCodeOK;
                            }
                            catch (Exception)
                            {
                                trans.Rollback();
                                retCode = ReturnCodeValueNG;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Catches failures outside the inner transaction, such as GetConnection or context
                // creation.
                retCode = ReturnCodeValueNG;
            }

            return retCode;
        }

        /// <summary>
        /// Returns ReturnCodeValueNG on a failed connection check or any exception, else the code
        /// from DBUpgradeVersion3Proc.
        /// </summary>
        private uint DBUpgradeVersion3()
        {
            DBServiceManager mng = new DBServiceManager();
            uint retCode;
            uint migrationDBVersion2Timeout = 0;
            var isGetSetting = DBServiceManager.GetConnectionLifeTime("CONNECTIONLIFETIME_STARTUP", out migrationDBVersion2Timeout);
            uint maxConnectionTimeout = isGetSetting ? migrationDBVersion2Timeout : 2;
            if (!mng.CheckDBConnection(this.Port, this.RepositoryID, out retCode, maxConnectionTimeout))
            {
                return ReturnCodeValueNG;
            }

            try
            {
                return DBUpgradeVersion3Proc(mng);
            }
            catch
            {
                return ReturnCodeValueNG;
            }
        }

        /// <summary>
        /// The version check, column addition and version update run in one transaction; every
        /// early return leaves the using block without Commit, so nothing done there is kept.
        /// </summary>
        private uint DBUpgradeVersion3Proc(DBServiceManager mng)
        {
            uint migrationDBVersion2Timeout2 = 0;
            var isGetSetting2 = DBServiceManager.GetConnectionLifeTime("CONNECTIONLIFETIME_STARTUP", out migrationDBVersion2Timeout2);
            uint maxConnectionTimeout2 = isGetSetting2 ? migrationDBVersion2Timeout2 : 2;
            using (var context = new DBMigrationContext(mng.GetConnection(this.Port, this.RepositoryID, maxConnectionTimeout2)))
            {
                using (var transaction = context.Database.BeginTransaction())
                {
                    // For example, a stored "2" gives Match and the upgrade runs; "3" gives Upper
                    // and returns ReturnCodeDBRangeUpper; a missing table means Version1, giving
                    // Lower and ReturnCodeDBRange; an unreadable value gives Error and
                    // ReturnCodeValueNG.
                    var checkAddDBColumnObject = IsMatchDBVersion(context, DBVersion.Version2);
                    if (MatchDBVersionCodeDictionary.ContainsKey(checkAddDBColumnObject))
                        return MatchDBVersionCodeDictionary[checkAddDBColumnObject];

                    //自動バージョンアップ対象でない為、アップデートしない

                    DBUpgradeVersion3AddColumnObjectTable(context);
                    // Fails when no "DBVersion" row exists, and the column addition is then not
                    // committed.
                    if (!DBUpgradeVersion3UpdateDBInformation(context))
                    {
                        return ReturnCodeValueNG;
                    }

                    transaction.Commit();
                    return ReturnCodeOK;
                }
            }
        }

        private void DBUpgradeVersion3AddColumnObjectTable(DBMigrationContext migrationContext)
        {
            // Adds a 64-character varying column to the Object table in the fenrevia schema; the
            // database would reject a second run because the column exists, which the version
            // check prevents.
            String query = String.Format("ALTER TABLE fenrevia.\"Object\" ADD COLUMN \"{0}\" character varying(64) DEFAULT ''", "ObjectSubType");

            migrationContext.Database.ExecuteSqlCommand(query);
        }

        private bool DBUpgradeVersion3UpdateDBInformation(DBMigrationContext migrationContext)
        {
            return UpdateDBVersion(migrationContext, DBVersion.Version3);
        }

        /// <summary>
        /// Relies on DBVersion ordering: a target of Version2 against a stored Version1 compares
        /// greater and gives Lower.
        /// </summary>
        private IsMatchDBVersionResult IsMatchDBVersion(DBMigrationContext migrationContext, DBVersion targetVersion)
        {
            DBVersion dbVersion = GetDBVersion(migrationContext);
            if (dbVersion == DBVersion.Unknown)
                return IsMatchDBVersionResult.Error;

            if (targetVersion == dbVersion)
                return IsMatchDBVersionResult.Match;
            else
            {
                if (targetVersion > dbVersion)
                    return IsMatchDBVersionResult.Lower;
                else
                    return IsMatchDBVersionResult.Upper;
            }
        }

        /// <summary>
        /// A database without the information table counts as version 1; a table without a
        /// "DBVersion" row, or with an unusable value, counts as Unknown.
        /// </summary>
        private DBVersion GetDBVersion(DBMigrationContext migrationContext)
        {
            bool hasDBInformationModelsTable = migrationContext.HasMappingTable<DBInformationModel>();
            if (!hasDBInformationModelsTable)
                return DBVersion.Version1;

            var dbInformationModels = migrationContext.DBInformationModels;
            // Only the first row named "DBVersion" is read if several exist.
            if (!dbInformationModels.Any(x => "DBVersion" == x.InfoName))
                return DBVersion.Unknown;

            var strVersion = dbInformationModels.First(x => "DBVersion" == x.InfoName).InfoValue;
            int numVersion;
            DBVersion retVersion;

            // Checks that the text is an integer and a defined DBVersion value; for example "2"
            // gives Version2, while "7" fails Enum.IsDefined and gives Unknown.
            if (!int.TryParse(strVersion, out numVersion) || !Enum.IsDefined(typeof(DBVersion), numVersion) || !Enum.TryParse(strVersion, out retVersion))
                return DBVersion.Unknown;

            return retVersion;
        }

        /// <summary>
        /// Returns false for Unknown or when no "DBVersion" row exists; otherwise stores the
        /// numeric value, e.g. Version3 becomes "3".
        /// </summary>
        private bool UpdateDBVersion(DBMigrationContext migrationContext, DBVersion updateVersion)
        {
            if (DBVersion.Unknown == updateVersion)
                return false;

            var dbInformationModels = migrationContext.DBInformationModels;

            // Update DB Information

            var modelDBInfo = dbInformationModels.FirstOrDefault(x => x.InfoName == "DBVersion");
            if (null == modelDBInfo)
                return false;

            modelDBInfo.InfoValue = ((int)updateVersion).ToString();
            // Saves within the caller's open transaction, so the new version stays only if the
            // caller commits.
            migrationContext.SaveChanges();

            return true;
        }
        #endregion // ----- Migration Method -----
    }
}
