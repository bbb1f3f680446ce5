using Xunit;
namespace WCFService.Tests
{
    [Collection("service")]
    public class Dbg
    {
        private readonly ServiceFixture m_fx;
        public Dbg(ServiceFixture fx) { m_fx = fx; }
        [Fact]
        public void D()
        {
            var t = System.Transactions.Transaction.Current; Assert.True(t == null, ServiceFixture.Trace + "ambient " + (t == null ? "" : t.TransactionInformation.LocalIdentifier));
            long id = m_fx.Add("Gamma", "Folder", 0, "Gamma", m => m.AddedRevision = 3);
            string rows = ServerLogic.Tests.ServerFixture.Psql("-d db_fenrevia12 -c \"select count(*) from fenrevia.\\\"Object\\\"\"");
            string act = ServerLogic.Tests.ServerFixture.Psql("-d postgres -c \"select datname, state, left(query,40) from pg_stat_activity where datname like 'db_fen%'\"");
            Assert.True(false, id + " | " + rows + " | " + act + " | " + System.Environment.GetEnvironmentVariable("PGPORT"));
        }
    }
}
