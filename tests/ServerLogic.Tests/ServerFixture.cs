/*
 * Prepares, for one repository ID, everything ServerLogicManager needs and then builds one. It
 * sets up a Mono registry folder for that ID holding the SVN server port, the server password
 * file, an https SVN server serving fenreVia<N>, and a new PostgreSQL database db_fenrevia<N>. The
 * order matters: the registry path and password file are set first, and the SVN server and
 * database must exist before the manager is built and MigrateDB runs. The helpers build client tag
 * files through the 018 parser and insert object and tag rows through repositories connected to
 * the same database. Parallel test runs are turned off because the fixtures change process-wide
 * environment variables and shared files.
 */
using System;
using System.IO;
using System.Linq;
using FENREVIAServerLogic;
using IQAPDBService;
using IQAPDBService.DataModel;
using IQAPDBService.Repository;
using TagParserCliDll;
using System.Collections.Generic;
using SVNService.Tests;
using Xunit;
using static DBService.Tests.PsqlRunner;

// the DB and SVN fixtures share the registry, HOME and the password file of this process
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServerLogic.Tests
{
    /// <summary>
    /// Repository 11 (or the one a derived fixture names) on the local PostgreSQL: db_fenrevia<N> made from 011's shipped script (role MAPUSER
    /// kept if it exists), the password file the code reads, an SVN server serving fenreVia<N>, and (unless a derived fixture leaves it to the service's
    /// start) the migration run through ServerLogicManager.MigrateDB (three calls: to 2, to 3, nothing left).
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const uint Repo = 11;
        public readonly uint RepositoryID;
        public const string Password = "Ab3dEf7h";
        /// <summary>
        /// The PostgreSQL port comes from PGPORT and defaults to 5432; a value that is not a number
        /// makes uint.Parse throw while the fixture is being built.
        /// </summary>
        public readonly uint Port = uint.Parse(Environment.GetEnvironmentVariable("PGPORT") ?? "5432");
        /// <summary>
        /// Holds the three MigrateDB results in call order; it stays null when migrate is false.
        /// </summary>
        public readonly uint[] Migrations;
        public readonly ServerLogicManager Logic;
        /// <summary>
        /// A fresh temp folder for each fixture instance, holding that instance's SVN server data.
        /// </summary>
        private readonly string m_svnDir = Path.Combine(Path.GetTempPath(), "serverlogic-svn-" + Guid.NewGuid().ToString("N"));

        public ServerFixture() : this(Repo)
        {
        }

        protected ServerFixture(uint repositoryID, bool migrate = true)
        {
            RepositoryID = repositoryID;
            // Each repository ID gets its own registry folder, set before SetServerPort so the
            // port is written into it.
            string registry = Path.Combine(Path.GetTempPath(), "serverlogic-tests-registry" + repositoryID);
            Directory.CreateDirectory(registry);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            SvnServerFixture.WritePassword("Server", Password);
            // the migration to version 2 records the latest revision of the repository's SVN server
            int svnPort = SvnServerFixture.FreePort();
            SvnServerFixture.StartServer(m_svnDir, svnPort, false, "fenreVia" + repositoryID);
            // The port is recorded only after the server has started on it, so the registry points
            // to a running server.
            SvnServerFixture.SetServerPort(svnPort);

            // Dropping WITH (FORCE) removes a database left over from an earlier run, even if
            // sessions are still connected to it.
            Psql("-d postgres -c \"DROP DATABASE IF EXISTS db_fenrevia" + RepositoryID + " WITH (FORCE)\"");
            // The role is created only when it is missing; the quoted name keeps MAPUSER in upper
            // case, because PostgreSQL folds unquoted identifiers to lower case.
            Psql("-d postgres -c \"DO \\$\\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'MAPUSER') THEN CREATE ROLE \\\"MAPUSER\\\" LOGIN PASSWORD '" + Password + "'; END IF; END\\$\\$\"");
            string script = Path.Combine(Path.GetTempPath(), "serverlogic-create-db" + repositoryID + ".sql");
            // The shipped script is copied without its CREATE ROLE lines, because the role is
            // handled above. Every db_fenrevia is renamed for the ID, so repository 11 gives
            // db_fenrevia11.
            File.WriteAllLines(script, File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "create_db_fenrevia.sql"))
                .Where(l => !l.StartsWith("CREATE ROLE")).Select(l => l.Replace("db_fenrevia", "db_fenrevia" + RepositoryID)));
            Psql("-d postgres -f \"" + script + "\"");

            Logic = new ServerLogicManager(Port, RepositoryID);
            // These are three calls on the same manager, each taking the schema one step further.
            if (migrate)
                Migrations = new[] { Logic.MigrateDB(), Logic.MigrateDB(), Logic.MigrateDB() };
        }

        private static STTagParserTagInfo Tag(string label, string name, string category, string dataType, params string[] data)
        {
            var tag = new STTagParserTagInfo { Label = label, Name = name, Category = category, DataType = dataType, Comment = "" };
            tag.DataArray.AddRange(data);
            return tag;
        }

        private static STTagParserPartInfo Part(uint sectionType, string section, uint partType, string part, params STTagParserTagInfo[] tags)
        {
            var info = new STTagParserPartInfo { SectionType = sectionType, SectionLabel = section, SectionComment = "", PartType = partType, PartLabel = part, PartComment = "" };
            info.TagInfoArray.AddRange(tags);
            return info;
        }

        /// <summary>A tag file as a client tool writes it, through the 018 parser.</summary>
        public static byte[] ClientTagFile(string objectName)
        {
            // The tag file gets a random temp name and is deleted once its bytes have been read.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fenrevia");
            var parts = new List<STTagParserPartInfo>
            {
                Part(1, "ManagementSection", 1, "ManagementInformation",
                    Tag("RegistratedDate", "", null, "STRING(10)", "2024/05/06"), Tag("RegistratedTime", "", null, "STRING(8)", "07:08:09"),
                    Tag("TagSpecVersion", "", null, "STRING(8)", "2.00")),
                Part(2, "ObjectSection", 2, "ObjectInformation",
                    Tag("ObjectName", "ObjectName", null, "STRING(256)", objectName), Tag("ObjectType", "ObjectType", null, "STRING(64)", "GX Works3"),
                    Tag("ObjectFileSize", "ObjectFileSize", null, "REAL", "1234"), Tag("Outline_1", "Outline_1", null, "STRING(256)", "made by client")),
                Part(2, "ObjectSection", 4, "ElviviaObjectInformation",
                    Tag("F1", "Speed", "SUMMARY", "INT", "10"),
                    Tag("F2", "Axes", "DETAIL", "STRING(8)", "X"),
                    Tag("F2_2", "", "F2", "STRING(8)", "Y")),
                Part(3, "CacheSection", 1, "CacheInformation", Tag("Checksum", "", null, "STRING(8)", "0")),
            };
            using (var writer = new CTagParserCli_Write(1, "ja-JP", file))
            {
                // The file is read only after the using block has disposed the writer; the write
                // result must equal this fixed code.
                Assert.Equal(0xF30AE000u, writer.Write(parts));
            }
            byte[] bytes = File.ReadAllBytes(file);
            File.Delete(file);
            return bytes;
        }

        public virtual void Dispose()
        {
            // The manager is disposed first; FORCE then drops the database even if connections are
            // still open.
            Logic.Dispose();
            Psql("-d postgres -c \"DROP DATABASE IF EXISTS db_fenrevia" + RepositoryID + " WITH (FORCE)\"");
            SvnServerFixture.StopServer(m_svnDir);
            // The recursive delete throws if the folder is already gone.
            Directory.Delete(m_svnDir, true);
        }

        public ObjectModelRepository Objects()
        {
            // Each call opens a new connection; the caller disposes the repository it gets back.
            return new ObjectModelRepository(new DBServiceManager().GetConnection(Port, RepositoryID));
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
            // The callback can change any field before the row is inserted, for example to leave a
            // date empty.
            if (edit != null) edit(model);
            uint code;
            using (var repo = Objects())
            {
                Assert.True(repo.Add(model, out code));
            }
            // The returned ID is read back from the model after the insert.
            return model.ObjectID;
        }

        public long AddTag(string name)
        {
            // Only the tag name and the red colour component are set; every other property keeps
            // its default.
            var tag = new UserDefinedTagModel { TagName = name, TagColor_R = 10 };
            uint code;
            using (var tags = new UserDefinedTagModelRepository(new DBServiceManager().GetConnection(Port, RepositoryID)))
            {
                Assert.True(tags.Add(tag, true, out code));
            }
            return tag.TagID;
        }
    }

    /// <summary>
    /// In xUnit, tests in the "server" collection share one ServerFixture instance, so every one of
    /// them works on the same database and SVN server.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
