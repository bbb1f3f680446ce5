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
        public void CheckDBConnection_WrongPasswordOrPortOrRepository_GivesDBError()
        {
            uint code;
            try
            {
                DatabaseFixture.WritePassword("Wr0ngPwd");
                Assert.False(new DBServiceManager().CheckDBConnection(m_db.Port, 1, out code));
                Assert.Equal(DBCheckError, code);
            }
            finally
            {
                DatabaseFixture.WritePassword(DatabaseFixture.Password);
            }
            Assert.False(new DBServiceManager().CheckDBConnection(1, 1, out code));
            Assert.Equal(DBCheckError, code);
            // repository 2 is db_fenrevia2, which does not exist
            Assert.False(new DBServiceManager().CheckDBConnection(m_db.Port, 2, out code));
            Assert.Equal(DBCheckError, code);
        }
    }
}
