/*
 * Exposes the Feature table through a context built on a caller-supplied connection, with the
 * model placed in the fenrevia schema.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;

using IQAPDBService.DataModel;

namespace IQAPDBService.DBContext
{
    /// <summary>
    /// The context owns the connection it is given (base argument true) and disposes it along with
    /// itself.
    /// </summary>
    public class FeatureContext : DbContext
    {
        //-------------------------
        // Constructor
        //-------------------------
        public FeatureContext(DbConnection connection) : base(connection, true)
        {
        }

        //-------------------------
        // Postgre用SQL実効設定
        //-------------------------
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("fenrevia");
        }

        //-------------------------
        // FeatureModel
        //-------------------------
        public DbSet<FeatureModel> FeatureModels { get; set; }
    }
}
