/*
 * Probes whether the table mapped to an entity type exists in the fenrevia schema by running a
 * count query against it and treating any failure as absence; it also exposes the DBInformation
 * table over a connection the context owns.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Data.Entity;

using IQAPDBService.DataModel;

namespace IQAPDBService.DBContext
{
    public class DBMigrationContext : DbContext
    {
        //----------------
        // DBInformationテーブルへの接続定義
        //----------------
        public DbSet<DBInformationModel> DBInformationModels { get; set; }

        //----------------
        // テーブルのmigration実行有無判定
        //----------------
        public bool HasMappingTable<T>() where T : class
        {
            // Any exception, not only a missing table, lands in the catch, so a connection or
            // provider error also yields false.
            try
            {
                // migration実行で対象テーブル未生成の場合は例外となる
                this.Set<T>().Count();
                // Reaching here means the query ran; the row count is discarded, so an empty table
                // still returns true.
                return true;
            }
            catch
            {
                // 例外発生は対象テーブルが未生成のため、
                return false;
            }
        }


        //-------------------------
        // Constructor
        //-------------------------
        public DBMigrationContext(DbConnection connection) : base(connection, true )
        {
        }

        //-------------------------
        // Postgre用SQL実効設定
        //-------------------------
        protected override void OnModelCreating(DbModelBuilder modelBuilder) 
        { 
            // Without this line the probe would look in the default schema and report tables under
            // fenrevia as missing.
            modelBuilder.HasDefaultSchema("fenrevia");
            base.OnModelCreating(modelBuilder); 
        }
    }
}
