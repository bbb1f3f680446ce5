// Stand-in for the EF6 provider for Npgsql (EntityFramework6.Npgsql), which no registry serves; written
// for this project. Turns the EF6 command trees that 011_IQAPDBService's contexts and repositories make
// (queries with filters, projections, sorting, First/Single, Count/Any, Contains/StartsWith/ToLower,
// IN lists, and inserts with RETURNING, updates and deletes) into PostgreSQL SQL. Every relational step
// becomes a nested sub-select; parameters keep EF's names (@p__linq__0, ...) and every value in the tree
// is passed as a parameter too (@c__0, ...).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Npgsql
{
    internal class SqlGenerator : DbExpressionVisitor<string>
    {
        private static readonly NpgsqlProviderManifest s_manifest = new NpgsqlProviderManifest();
        private int m_aliasCount;

        public readonly List<NpgsqlParameter> Parameters = new List<NpgsqlParameter>();

        public string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
                return query.Query.Accept(this);

            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var sql = new StringBuilder("INSERT INTO ").Append(Target(insert.Target));
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                sql.Append(" (").Append(string.Join(", ", clauses.Select(c => Q(((DbPropertyExpression)c.Property).Property.Name)))).Append(")");
                sql.Append(" VALUES (").Append(string.Join(", ", clauses.Select(c => c.Value.Accept(this)))).Append(")");
                return sql.Append(Returning(insert.Returning)).ToString();
            }

            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                var sql = new StringBuilder("UPDATE ").Append(Target(update.Target)).Append(" SET ");
                var clauses = update.SetClauses.Cast<DbSetClause>().ToList();
                sql.Append(string.Join(", ", clauses.Select(c => Q(((DbPropertyExpression)c.Property).Property.Name) + " = " + c.Value.Accept(this))));
                return sql.Append(" WHERE ").Append(update.Predicate.Accept(this)).ToString();
            }

            var delete = tree as DbDeleteCommandTree;
            if (delete != null)
            {
                return "DELETE FROM " + Target(delete.Target) + " WHERE " + delete.Predicate.Accept(this);
            }

            throw new NotSupportedException("Npgsql stand-in: command tree " + tree.GetType().Name);
        }

        internal static DbType GetDbType(TypeUsage type)
        {
            var primitive = type.EdmType as PrimitiveType;
            switch (primitive == null ? PrimitiveTypeKind.String : primitive.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Int64: return DbType.Int64;
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Boolean: return DbType.Boolean;
                case PrimitiveTypeKind.Binary: return DbType.Binary;
                // Kinds other than these four, DateTime and Decimal among them, go out as String
                // here; the real provider gives each its own DbType.
                default: return DbType.String;
            }
        }

        #region helpers

        private static string Q(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        private static string Table(EntitySetBase set)
        {
            string schema = set.MetadataProperties.Contains("Schema") ? set.MetadataProperties["Schema"].Value as string : null;
            string table = set.MetadataProperties.Contains("Table") ? set.MetadataProperties["Table"].Value as string : null;
            return (string.IsNullOrEmpty(schema) ? string.Empty : Q(schema) + ".") + Q(string.IsNullOrEmpty(table) ? set.Name : table);
        }

        private string Target(DbExpressionBinding target)
        {
            return Table(((DbScanExpression)target.Expression).Target) + " AS " + Q(target.VariableName);
        }

        private string Returning(DbExpression returning)
        {
            if (returning == null)
                return string.Empty;
            var row = (DbNewInstanceExpression)returning;
            var members = ((RowType)row.ResultType.EdmType).Properties;
            return " RETURNING " + string.Join(", ", row.Arguments.Select((a, i) => a.Accept(this) + " AS " + Q(members[i].Name)));
        }

        private string From(DbExpression input, string alias)
        {
            var scan = input as DbScanExpression;
            if (scan != null)
                return Table(scan.Target) + " AS " + Q(alias);
            return "(" + input.Accept(this) + ") AS " + Q(alias);
        }

        private string NewAlias()
        {
            return "T" + (++m_aliasCount).ToString(CultureInfo.InvariantCulture);
        }

        private string OrderBy(IList<DbSortClause> keys)
        {
            return " ORDER BY " + string.Join(", ", keys.Select(k => k.Expression.Accept(this) + (k.Ascending ? " ASC" : " DESC")));
        }

        private string StoreTypeName(TypeUsage type)
        {
            var store = s_manifest.GetStoreType(type);
            string name = store.EdmType.Name;
            Facet facet;
            if (name == "varchar" && store.Facets.TryGetValue("MaxLength", false, out facet) && facet.Value != null && !facet.IsUnbounded)
                name += "(" + facet.Value + ")";
            return name;
        }

        private string Columns(TypeUsage rowType, IList<DbExpression> values)
        {
            var members = ((RowType)rowType.EdmType).Properties;
            return string.Join(", ", values.Select((v, i) => v.Accept(this) + " AS " + Q(members[i].Name)));
        }

        #endregion

        #region relational expressions

        public override string Visit(DbScanExpression expression)
        {
            return "SELECT * FROM " + Table(expression.Target);
        }

        public override string Visit(DbFilterExpression expression)
        {
            return "SELECT * FROM " + From(expression.Input.Expression, expression.Input.VariableName) + " WHERE " + expression.Predicate.Accept(this);
        }

        public override string Visit(DbProjectExpression expression)
        {
            string from = From(expression.Input.Expression, expression.Input.VariableName);
            var row = expression.Projection as DbNewInstanceExpression;
            string columns = (row != null && row.ResultType.EdmType is RowType)
                ? Columns(row.ResultType, row.Arguments)
                : expression.Projection.Accept(this) + " AS \"C1\"";
            return "SELECT " + columns + " FROM " + from;
        }

        public override string Visit(DbSortExpression expression)
        {
            return "SELECT * FROM " + From(expression.Input.Expression, expression.Input.VariableName) + OrderBy(expression.SortOrder);
        }

        public override string Visit(DbLimitExpression expression)
        {
            return "SELECT * FROM " + From(expression.Argument, NewAlias()) + " LIMIT " + expression.Limit.Accept(this);
        }

        public override string Visit(DbGroupByExpression expression)
        {
            // Count(): one COUNT over the whole input, cast to the Int32 it returns.
            var members = ((RowType)((CollectionType)expression.ResultType.EdmType).TypeUsage.EdmType).Properties;
            return "SELECT " + string.Join(", ", expression.Aggregates.Select((a, i) => "CAST(" + ((DbFunctionAggregate)a).Function.Name
                + "(" + string.Join(", ", a.Arguments.Select(x => x.Accept(this))) + ") AS " + StoreTypeName(a.ResultType) + ") AS " + Q(members[i].Name)))
                + " FROM " + From(expression.Input.Expression, expression.Input.VariableName);
        }

        public override string Visit(DbNewInstanceExpression expression)
        {
            // The one-row table under Any(): {1}.
            if (!(expression.ResultType.EdmType is CollectionType) || expression.Arguments.Count != 1)
                throw new NotSupportedException("Npgsql stand-in: row value outside a projection");
            return "SELECT " + expression.Arguments[0].Accept(this) + " AS \"X\"";
        }

        public override string Visit(DbIsEmptyExpression expression)
        {
            return "(NOT EXISTS (" + expression.Argument.Accept(this) + "))";
        }

        #endregion

        #region scalar expressions

        public override string Visit(DbVariableReferenceExpression expression)
        {
            return Q(expression.VariableName);
        }

        public override string Visit(DbPropertyExpression expression)
        {
            if (expression.Instance is DbVariableReferenceExpression)
                return expression.Instance.Accept(this) + "." + Q(expression.Property.Name);
            throw new NotSupportedException("Npgsql stand-in: nested property " + expression.Property.Name);
        }

        public override string Visit(DbParameterReferenceExpression expression)
        {
            return "@" + expression.ParameterName;
        }

        public override string Visit(DbConstantExpression expression)
        {
            // Each constant becomes a parameter named c__ plus the count so far, so c__0, c__1 in
            // visiting order; the real provider writes most constants into the SQL as literals.
            var parameter = new NpgsqlParameter("c__" + Parameters.Count.ToString(CultureInfo.InvariantCulture), expression.Value);
            parameter.DbType = GetDbType(expression.ResultType);
            Parameters.Add(parameter);
            return "@" + parameter.ParameterName;
        }

        public override string Visit(DbNullExpression expression)
        {
            return "CAST(NULL AS " + StoreTypeName(expression.ResultType) + ")";
        }

        public override string Visit(DbComparisonExpression expression)
        {
            string op;
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Equals: op = " = "; break;
                case DbExpressionKind.NotEquals: op = " <> "; break;
                case DbExpressionKind.LessThan: op = " < "; break;
                case DbExpressionKind.LessThanOrEquals: op = " <= "; break;
                case DbExpressionKind.GreaterThan: op = " > "; break;
                default: op = " >= "; break;
            }
            return "(" + expression.Left.Accept(this) + op + expression.Right.Accept(this) + ")";
        }

        public override string Visit(DbAndExpression expression)
        {
            return "(" + expression.Left.Accept(this) + " AND " + expression.Right.Accept(this) + ")";
        }

        public override string Visit(DbOrExpression expression)
        {
            return "(" + expression.Left.Accept(this) + " OR " + expression.Right.Accept(this) + ")";
        }

        public override string Visit(DbNotExpression expression)
        {
            return "(NOT " + expression.Argument.Accept(this) + ")";
        }

        public override string Visit(DbIsNullExpression expression)
        {
            return "(" + expression.Argument.Accept(this) + " IS NULL)";
        }

        public override string Visit(DbInExpression expression)
        {
            if (expression.List.Count == 0)
                return "FALSE";
            return "(" + expression.Item.Accept(this) + " IN (" + string.Join(", ", expression.List.Select(i => i.Accept(this))) + "))";
        }

        public override string Visit(DbCaseExpression expression)
        {
            var sql = new StringBuilder("CASE");
            for (int i = 0; i < expression.When.Count; i++)
                sql.Append(" WHEN ").Append(expression.When[i].Accept(this)).Append(" THEN ").Append(expression.Then[i].Accept(this));
            if (expression.Else != null && !(expression.Else is DbNullExpression))
                sql.Append(" ELSE ").Append(expression.Else.Accept(this));
            return sql.Append(" END").ToString();
        }

        public override string Visit(DbFunctionExpression expression)
        {
            var args = expression.Arguments.Select(a => a.Accept(this)).ToList();
            switch (expression.Function.Name)
            {
                case "ToLower": return "lower(" + args[0] + ")";
                // string.Contains/StartsWith reach here as IndexOf(...) > 0 / = 1
                case "IndexOf": return "CAST(position(" + args[0] + " in " + args[1] + ") AS int4)";
                // Any other canonical function, such as Trim or Substring, throws here; the real
                // provider translates such functions into PostgreSQL SQL.
                default:
                    throw new NotSupportedException("Npgsql stand-in: function Edm." + expression.Function.Name);
            }
        }

        public override string Visit(DbExpression expression)
        {
            throw new NotSupportedException("Npgsql stand-in: expression " + expression.ExpressionKind);
        }

        /// <summary>
        /// These expression kinds all throw, while the real provider translates them, for example
        /// Skip into OFFSET and joins into JOIN.
        /// </summary>
        public override string Visit(DbSkipExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbDistinctExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbUnionAllExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbIntersectExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbExceptExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbElementExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbLikeExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbArithmeticExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbCastExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbTreatExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbIsOfExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbOfTypeExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbRefExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbDerefExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbRefKeyExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbEntityRefExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbRelationshipNavigationExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbQuantifierExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbApplyExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbCrossJoinExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbJoinExpression expression) { return Visit((DbExpression)expression); }
        public override string Visit(DbLambdaExpression expression) { return Visit((DbExpression)expression); }

        #endregion
    }
}
