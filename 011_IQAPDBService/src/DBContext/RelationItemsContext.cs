/*
 * Exposes the RelationItems table over a connection that the context owns and disposes, with
 * entities mapped under the fenrevia schema.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;

using IQAPDBService.DataModel;

namespace IQAPDBService.DBContext
{
    /// <summary>
    /// The model here has one declared set, RelationItemsModels, whose rows are keyed by the
    /// composite ObjectID and SubID.
    /// </summary>
    public class RelationItemsContext : DbContext
    {
        //-------------------------
        // Constructor
        //-------------------------
        public RelationItemsContext(DbConnection connection) : base(connection, true)
        {
        }

        //-------------------------
        // Postgre用SQL実効設定
        //-------------------------
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Tables are resolved under the fenrevia schema, the same as the other contexts.
            modelBuilder.HasDefaultSchema("fenrevia");
        }
        //-------------------------
        // RelationItemsModel
        //-------------------------
        public DbSet<RelationItemsModel> RelationItemsModels { get; set; }

    }
}
