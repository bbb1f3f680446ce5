using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;

using IQAPDBService.DataModel;

namespace IQAPDBService.DBContext
{
    /// <summary>
    /// The context takes ownership of the connection passed in (contextOwnsConnection = true).
    /// Disposing the context also disposes the connection, so the caller must not reuse it.
    /// </summary>
    public class ChangedNameHistoriesContext : DbContext
    {
        //----------------
        // ChangedNameHistoriesテーブルへの接続定義
        //----------------
        public DbSet<ChangedNameHistoriesModel> ChangedNameHistoriesModels { get; set; }

        //-------------------------
        // Constructor
        //-------------------------
        public ChangedNameHistoriesContext(DbConnection connection) : base(connection, true )
        {
        }

        //-------------------------
        // Postgre用SQL実効設定
        //-------------------------
        protected override void OnModelCreating(DbModelBuilder modelBuilder) 
        { 
            // The schema must be set before the base call, so every table in this context resolves
            // under fenrevia and not the provider's default schema.
            modelBuilder.HasDefaultSchema("fenrevia");
            base.OnModelCreating(modelBuilder); 
        }
    }
}
