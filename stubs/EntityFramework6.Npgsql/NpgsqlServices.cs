// Stand-in for the EF6 provider for Npgsql (EntityFramework6.Npgsql), which no registry serves; written
// for this project. Registered for the invariant name "Npgsql" in the config file of the program that
// runs the 011_IQAPDBService contexts. It turns EF6 command trees into PostgreSQL SQL (SqlGenerator)
// and runs them over the real Npgsql ADO.NET provider.
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;

namespace Npgsql
{
    public class NpgsqlServices : DbProviderServices
    {
        private static readonly NpgsqlServices s_instance = new NpgsqlServices();

        public static NpgsqlServices Instance
        {
            get { return s_instance; }
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return CreateCommandDefinition(CreateCommand(commandTree));
        }

        internal static DbCommand CreateCommand(DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            var generator = new SqlGenerator();
            command.CommandText = generator.Generate(commandTree);
            command.CommandType = CommandType.Text;
            command.Parameters.AddRange(generator.Parameters.ToArray());
            foreach (var parameter in commandTree.Parameters)
            {
                var dbParameter = new NpgsqlParameter();
                dbParameter.ParameterName = parameter.Key;
                dbParameter.DbType = SqlGenerator.GetDbType(parameter.Value);
                command.Parameters.Add(dbParameter);
            }
            return command;
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "PostgreSQL";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlProviderManifest();
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            if (connection.State == ConnectionState.Open)
                return true;
            try
            {
                connection.Open();
                return true;
            }
            catch (PostgresException e) when (e.SqlState == PostgresErrorCodes.InvalidCatalogName)
            {
                return false;
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
