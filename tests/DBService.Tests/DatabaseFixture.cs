using System;
using System.IO;
using System.Linq;
using IQAPDBService.Migrations;
using SVNService.Tests;
using Xunit;
using static DBService.Tests.PsqlRunner;

namespace DBService.Tests
{
    /// <summary>
    /// Creates db_fenrevia from the shipped script on the local PostgreSQL (psql as a superuser role of
    /// the current OS user; PGPORT picks the port), writes the password file the code reads, and migrates
    /// the database to version 3 through MAPDBMigrator as the server does at start, with an SVN server.
    /// </summary>
    public class DatabaseFixture
    {
        public const string Password = "Ab3dEf7h";
        public readonly uint Port = uint.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432");
        public readonly uint MigrateTo2WithoutSvn;
        public readonly uint MigrateTo2;
        public readonly uint MigrateTo3;

        public static string PasswordFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ELVIVIA\iQAppPortal\Data\Server\iQAppPortal.txt"); }
        }

        public DatabaseFixture()
        {
            string registry = Path.Combine(Path.GetTempPath(), "dbservice-tests-registry");
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            SvnServerFixture.WritePassword("Server", Password);

            // The role MAPUSER is server-wide and shared with other test projects (ServerLogic.Tests uses
            // db_fenrevia11 with the same password): only the database is dropped, and the script runs
            // without its CREATE ROLE line when the role is already there.
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "create_db_fenrevia.sql");
            Psql("-d postgres -c \"DROP DATABASE IF EXISTS db_fenrevia WITH (FORCE)\"");
            if (Psql("-d postgres -c \"SELECT count(*) FROM pg_roles WHERE rolname = 'MAPUSER'\"") != "0")
            {
                string copy = Path.Combine(Path.GetTempPath(), "dbservice-tests-create_db_fenrevia.sql");
                File.WriteAllLines(copy, File.ReadAllLines(script).Where(l => !l.StartsWith("CREATE ROLE")));
                script = copy;
            }
            Psql("-d postgres -v password=" + Password + " -f \"" + script + "\"");

            var migrator = new MAPDBMigrator(Port, 1);
            // the step to version 2 records the SVN repository's latest revision: it fails while no
            // SVN server answers, and is taken once one does (revision 1 after one commit)
            SvnServerFixture.SetServerPort(SvnServerFixture.FreePort());
            MigrateTo2WithoutSvn = migrator.MigrateDB(MAPDBMigrator.EnMigrationTargets.DBVersion2);
            using (var svn = new SvnServerFixture())
            {
                svn.Svn("mkdir", svn.Url() + "/trunk", "-m", "first");
                MigrateTo2 = migrator.MigrateDB(MAPDBMigrator.EnMigrationTargets.DBVersion2);
            }
            MigrateTo3 = migrator.MigrateDB(MAPDBMigrator.EnMigrationTargets.DBVersion3);
        }

        public static string Query(string sql)
        {
            return Psql("-d db_fenrevia -c \"" + sql.Replace("\"", "\\\"") + "\"");
        }
    }

    [CollectionDefinition("db")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
