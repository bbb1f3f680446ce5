/*
 * Checks the codes MAPDBMigrator.MigrateDB returned while the shared fixture moved the database
 * from version 1 to 3, and that migrating again is refused. The first test reads the three codes
 * the fixture stored and queries the schema through psql. Each row comes back as one line, rows
 * are joined by newlines and columns are split by '|'. The second test builds a fresh migrator on
 * the already migrated database.
 */
using IQAPDBService.Migrations;
using Xunit;

namespace DBService.Tests
{
    [Collection("db")]
    public class MAPDBMigratorTests
    {
        /// <summary>
        /// Raw status values as MigrateDB returns them, named after the outcome each assertion
        /// expects.
        /// </summary>
        private const uint OK = 83886091u, ValueNG = 83886092u, DBRangeUpper = 83886093u, Parameter = 83886090u;
        private readonly DatabaseFixture m_db;

        public MAPDBMigratorTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void MigrateDB_Version1To2To3_AddsTablesColumnsAndVersionRows()
        {
            // no SVN server answered the first try, which left the database at version 1
            Assert.Equal(ValueNG, m_db.MigrateTo2WithoutSvn);
            Assert.Equal(OK, m_db.MigrateTo2);
            Assert.Equal(OK, m_db.MigrateTo3);
            // Both DBInformation rows in ID order: the version reached, then the SVN revision the
            // step to version 2 recorded. That revision is 1 because the fixture made one commit
            // before taking the step.
            Assert.Equal("DBVersion|3\nSvnRevisionBeforeStep2|1",
                DatabaseFixture.Query("SELECT \"InfoName\", \"InfoValue\" FROM fenrevia.\"DBInformation\" ORDER BY \"ID\""));
            Assert.Equal("AddedRevision\nBranchParentObjectID\nBranchParentRevision\nBranchRootObjectID\nDeletedRevision\nObjectSubType",
                DatabaseFixture.Query("SELECT column_name FROM information_schema.columns WHERE table_schema = 'fenrevia' AND table_name = 'Object' AND column_name IN ('BranchParentObjectID','BranchParentRevision','BranchRootObjectID','AddedRevision','DeletedRevision','ObjectSubType') ORDER BY column_name"));
            Assert.Equal("1", DatabaseFixture.Query("SELECT count(*) FROM information_schema.tables WHERE table_schema = 'fenrevia' AND table_name = 'ChangedNameHistories'"));
            // the Int64 properties get 64-bit columns
            Assert.Equal("bigint\nbigint", DatabaseFixture.Query("SELECT data_type FROM information_schema.columns WHERE table_schema = 'fenrevia' AND column_name IN ('BranchRootObjectID', 'Revision') ORDER BY table_name"));
        }

        [Fact]
        public void MigrateDB_RepeatedOrFirstVersion_IsRefused()
        {
            var migrator = new MAPDBMigrator(m_db.Port, 1);
            // The database is already at version 3, so asking for 2 or 3 again gives the same
            // refusal code, while FirstVersion as a target gives a different one.
            Assert.Equal(DBRangeUpper, migrator.MigrateDB(MAPDBMigrator.EnMigrationTargets.DBVersion2));
            Assert.Equal(DBRangeUpper, migrator.MigrateDB(MAPDBMigrator.EnMigrationTargets.DBVersion3));
            Assert.Equal(Parameter, migrator.MigrateDB(MAPDBMigrator.EnMigrationTargets.FirstVersion));
        }
    }
}
