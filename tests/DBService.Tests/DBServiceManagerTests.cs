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
        public void CheckDBConnection_WrongPortOrRepository_GivesDBError()
        {
            // (A wrong password is not tried: the password file is machine-wide and other test runs
            // read it at the same time.)
            uint code;
            Assert.False(new DBServiceManager().CheckDBConnection(1, 1, out code));
            Assert.Equal(DBCheckError, code);
            // repository 2 is db_fenrevia2, which does not exist
            Assert.False(new DBServiceManager().CheckDBConnection(m_db.Port, 2, out code));
            Assert.Equal(DBCheckError, code);
        }
    }
}
