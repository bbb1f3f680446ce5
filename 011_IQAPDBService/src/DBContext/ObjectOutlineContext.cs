/*
 * Reads the Object table through ObjectOutlineModel, a narrower column set than ObjectModel, using
 * a context that owns its connection and places tables in the fenrevia schema.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;

using IQAPDBService.DataModel;

namespace IQAPDBService.DBContext
{
    public class ObjectOutlineContext : DbContext
    {
        //-------------------------
        // Constructor
        //-------------------------
        public ObjectOutlineContext(DbConnection connection) : base(connection, true)
        {
        }

        //-------------------------
        // Postgre用SQL実効設定
        //-------------------------
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The Object table named on ObjectOutlineModel resolves to fenrevia.Object through
            // this default.
            modelBuilder.HasDefaultSchema("fenrevia");
        }

        //-------------------------
        // ObjectOutlineModel
        //-------------------------
        public DbSet<ObjectOutlineModel> ObjectOutlineModels { get; set; }
    }
}
