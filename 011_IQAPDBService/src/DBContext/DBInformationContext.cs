/*
 * Gives EF access to the DBInformation table through a context that takes an existing DbConnection
 * and maps every entity under the fenrevia schema.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;

using IQAPDBService.DataModel;

namespace IQAPDBService.DBContext
{
    /// <summary>
    /// Passing true to the base constructor makes the context own the connection, so disposing the
    /// context also disposes the DbConnection handed in.
    /// </summary>
    public class DBInformationContext : DbContext
    {
        //----------------
        // DBInformationテーブルへの接続定義
        //----------------
        public DbSet<DBInformationModel> DBInformationModels { get; set; }

        //-------------------------
        // Constructor
        //-------------------------
        public DBInformationContext(DbConnection connection) : base(connection, true)
        {
        }

        //-------------------------
        // Postgre用SQL実効設定
        //-------------------------
        protected override void OnModelCreating(DbModelBuilder modelBuilder) 
        { 
            // Tables are looked up in the fenrevia schema, matching DBSERVICE_DEFAULT_SCHEMA.
            modelBuilder.HasDefaultSchema("fenrevia");
            base.OnModelCreating(modelBuilder); 
        }
    }
}
