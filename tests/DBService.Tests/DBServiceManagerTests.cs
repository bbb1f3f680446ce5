/*
 * Checks DBServiceManager.CheckDBConnection against the database the shared fixture builds. With
 * the fixture's password file the connection succeeds and reports the success code. With the
 * credential line replaced it fails with the DB-check error code.
 */
using System.IO;
using System.Linq;
using IQAPDBService;
using Xunit;

namespace DBService.Tests
{
    [Collection("db")]
    public class DBServiceManagerTests
    {
        private const uint DBCheckError = (uint)Const.returnDef.STATUSDEF_DB_CHECK_ERROR;
        private readonly DatabaseFixture m_db;

        public DBServiceManagerTests(DatabaseFixture db)
        {
            m_db = db;
        }

        [Fact]
        public void CheckDBConnection_ConnectsWithThePasswordFile()
        {
            uint code;
            Assert.True(new DBServiceManager().CheckDBConnection(m_db.Port, 1, out code));
            Assert.Equal((uint)Const.returnDef.STATUSDEF_E_SUCCESS, code);
        }

        [Fact]
        public void CheckDBConnection_WrongPassword_GivesDBError()
        {
            // (A wrong port or a missing database fails at the same Open as a wrong password.)
            byte[] original = File.ReadAllBytes(DatabaseFixture.PasswordFile);
            try
            {
                // Keeps the file's first four lines and puts one MAPUSER line with another
                // password after them. Restoring the saved bytes in the finally block matters
                // because every class in the "db" collection reads this same file.
                File.WriteAllLines(DatabaseFixture.PasswordFile, File.ReadAllLines(DatabaseFixture.PasswordFile).Take(4).Concat(new[] { "MAPUSER:Zz9yXx8w" }));
                uint code;
                Assert.False(new DBServiceManager().CheckDBConnection(m_db.Port, 1, out code));
                Assert.Equal(DBCheckError, code);
            }
            finally
            {
                File.WriteAllBytes(DatabaseFixture.PasswordFile, original);
            }
        }
    }
}
