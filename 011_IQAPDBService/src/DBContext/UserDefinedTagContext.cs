/*
 * Exposes the UserDefinedTag table through an internal context, usable only inside this assembly,
 * that owns its connection and maps to the fenrevia schema.
 */
using System.Data.Common;
using System.Data.Entity;

using IQAPDBService.DataModel;

namespace IQAPDBService.DBContext
{
    internal class UserDefinedTagContext : DbContext
    {
        //----------------
        // UserDefinedTagテーブルへの接続定義
        //----------------
        public DbSet<UserDefinedTagModel> UserDefinedTagModels { get; set; }

        //-------------------------
        // Constructor
        //-------------------------
        public UserDefinedTagContext(DbConnection connection)  : base(connection, true )
        {
        }

        //-------------------------
        // Postgre用SQL実効設定
        //-------------------------
        protected override void OnModelCreating(DbModelBuilder modelBuilder) 
        { 
            // The bare rethrow passes any exception from setting the schema up unchanged, stack
            // trace included.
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
