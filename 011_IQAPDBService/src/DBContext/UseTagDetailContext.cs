/*
 * Exposes the UseTagDetail table, the pairing of objects with user-defined tags, through a context
 * that owns its connection and maps to the fenrevia schema.
 */
using System.Data.Common;
using System.Data.Entity;

using IQAPDBService.DataModel;

namespace IQAPDBService.DBContext
{
    public class UseTagDetailContext : DbContext
    {
        public DbSet<UseTagDetailModel> UseTagDetailModels { get; set; }

        //-------------------------
        // Constructor
        //-------------------------
        public UseTagDetailContext(DbConnection connection) : base(connection, true)
        {
        }

        //-------------------------
        // Postgre用SQL実効設定
        //-------------------------
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The catch only rethrows with a bare throw, which keeps the original stack trace, so
            // any model-building exception reaches the caller unchanged.
            try
            {
                modelBuilder.HasDefaultSchema("fenrevia");
            }
            catch
            {
                throw;
            }
        }
    }
}
