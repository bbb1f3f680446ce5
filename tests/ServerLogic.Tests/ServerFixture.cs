using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FENREVIAServerLogic;
using IQAPDBService;
using IQAPDBService.DataModel;
using IQAPDBService.Repository;
using Xunit;

// the DB and SVN fixtures share the registry, HOME and the password file of this process
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServerLogic.Tests
{
    /// <summary>
    /// Repository 11 on the local PostgreSQL: db_fenrevia11 made from 011's shipped script (role MAPUSER
    /// kept if it exists), the password file the code reads, and the migration run through
    /// ServerLogicManager.MigrateDB as the service does at start (three calls: to 2, to 3, nothing left).
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const uint Repo = 11;
        public const string Password = "Ab3dEf7h";
        public readonly uint Port = uint.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432");
        public readonly uint[] Migrations;
        public readonly ServerLogicManager Logic;

        public ServerFixture()
        {
            string registry = Path.Combine(Path.GetTempPath(), "serverlogic-tests-registry");
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ELVIVIA\iQAppPortal\Data\Server\iQAppPortal.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, new[] { "0", "1", "2", "3", "svn:" + Password, "db:" + Password });

            Psql("-d postgres -c \"DROP DATABASE IF EXISTS db_fenrevia" + Repo + " WITH (FORCE)\"");
            Psql("-d postgres -c \"DO \\$\\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'MAPUSER') THEN CREATE ROLE \\\"MAPUSER\\\" LOGIN PASSWORD '" + Password + "'; END IF; END\\$\\$\"");
            string script = Path.Combine(Path.GetTempPath(), "serverlogic-create-db.sql");
            File.WriteAllLines(script, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "create_db_fenrevia.sql"))
                .Where(l => !l.StartsWith("CREATE ROLE")).Select(l => l.Replace("db_fenrevia", "db_fenrevia" + Repo)));
            Psql("-d postgres -f \"" + script + "\"");

            Logic = new ServerLogicManager(Port, Repo);
            Migrations = new[] { Logic.MigrateDB(), Logic.MigrateDB(), Logic.MigrateDB() };
        }

        public void Dispose()
        {
            Logic.Dispose();
            Psql("-d postgres -c \"DROP DATABASE IF EXISTS db_fenrevia" + Repo + " WITH (FORCE)\"");
        }

        public static string Psql(string arguments)
        {
            var start = new ProcessStartInfo("psql", "-X -q -t -A -v ON_ERROR_STOP=1 " + arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("psql " + arguments + ": " + error.Result);
                return output.Trim();
            }
        }

        public ObjectModelRepository Objects()
        {
            return new ObjectModelRepository(new DBServiceManager().GetConnection(Port, Repo));
        }

        /// <summary>Adds an object row the way the service stores one (every date and time column filled).</summary>
        public long Add(string name, string type, long parentID, string path, Action<ObjectModel> edit = null)
        {
            var model = new ObjectModel
            {
                ObjectName = name, ObjectType = type, ObjectSubType = "", ObjectSupportModel = "R04CPU", ObjectFileName = name,
                Creator = "tester", Remarks = "remarks", ParentObjectID = parentID, ObjectRelativePath = path, Language = "ja-JP",
                RegistratedDate = "2024/01/02", RegistratedTime = "10:00:00", ObjectModifiedDate = "2024/01/03", ObjectModifiedTime = "11:00:00",
                ObjectCreatedDate = "2024/01/01", ObjectCreatedTime = "09:00:00", TagFileCreatedDate = "2024/01/01", TagFileCreatedTime = "09:00:00",
                TagFileModifiedDate = "2024/01/03", TagFileModifiedTime = "11:00:00",
            };
            if (edit != null) edit(model);
            uint code;
            using (var repo = Objects())
            {
                Assert.True(repo.Add(model, out code));
            }
            return model.ObjectID;
        }

        public long AddTag(string name)
        {
            var tag = new UserDefinedTagModel { TagName = name, TagColor_R = 10 };
            uint code;
            using (var tags = new UserDefinedTagModelRepository(new DBServiceManager().GetConnection(Port, Repo)))
            {
                Assert.True(tags.Add(tag, true, out code));
            }
            return tag.TagID;
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
