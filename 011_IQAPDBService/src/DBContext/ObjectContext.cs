/*
 * Maps the Object and ChangedNameHistories tables in the fenrevia schema over a connection that
 * the context takes ownership of.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;

using IQAPDBService.DataModel;

namespace IQAPDBService.DBContext
{
    public class ObjectContext : DbContext
    {
        //-------------------------
        // Constructor
        //-------------------------
        public ObjectContext(DbConnection connection) : base(connection, true)
        {
        }

        //-------------------------
        // Postgre用SQL実効設定
        //-------------------------
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Sets the fenrevia schema for both Object and ChangedNameHistories.
            modelBuilder.HasDefaultSchema("fenrevia");
        }

        //-------------------------
        // ObjectModel
        //-------------------------
        public DbSet<ObjectModel> ObjectModels { get; set; }
        /// <summary>
        /// ObjectModel's virtual collections also reach UseTagDetail, RelationItems and Feature
        /// rows, so EF's model discovery can pull those types into this context as well.
        /// </summary>
        public DbSet<ChangedNameHistoriesModel> ChangedNameHistoriesModels { get; set; }
    }
}
