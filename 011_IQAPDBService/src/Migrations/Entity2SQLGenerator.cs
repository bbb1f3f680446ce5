/*
 * Turns the reflected shape of an entity type into PostgreSQL statement text for creating or
 * dropping its table and for adding or dropping columns. Every public method reads the table name
 * from T's TableAttribute and returns null when it is missing. Otherwise each relevant public
 * property is wrapped in a PropertyColumn, which reads the Key, Column, Required and MaxLength
 * annotations and renders its own SQL fragment. Statements come back as one string joined by
 * semicolons and are not executed here; the caller runs them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;

namespace IQAPDBService.Migrations
{
    /// <summary>
    /// Builds PostgreSQL DDL for T from its TableAttribute and data annotations, always in the fenrevia
    /// schema.
    /// </summary>
    public class Entity2SQLGenerator<T>
    {
        /// <summary>
        /// Only table and column names are quoted in the generated text; the schema is emitted
        /// bare, so this value must be a valid unquoted identifier.
        /// </summary>
        private const String schema = "fenrevia";

        /// <summary>
        /// Describes one column derived from one property; the constructor fills every field once,
        /// and the Generate methods only read them.
        /// </summary>
        private class PropertyColumn
        {
            public String Table { get; set; }
            public String TableWithSchema { get; set; }
            public String Name { get; set; }
            public Type DataType { get; set; }

            public bool IsRequired { get; set; }
            public bool IsPrimaryKey { get; set; }
            public int MaxLenght { get; set; }

            /// <summary>
            /// Sets only the table fields; Name, DataType and all flags stay at their defaults.
            /// </summary>
            public PropertyColumn(String belogingTable)
            {
                this.Table = belogingTable;
                TableWithSchema = schema + ".\"" + this.Table + "\"";
            }

            public PropertyColumn(String belogingTable, PropertyInfo entityProperty)
            {
                // Attributes are matched by exact runtime type, so a class derived from
                // KeyAttribute or the others is not recognised; a key is also marked required, so
                // it gets NOT NULL.
                var anyAttributes = entityProperty.GetCustomAttributes(false);
                this.Table = belogingTable;
                TableWithSchema = schema + ".\"" + this.Table + "\"";

                this.DataType = entityProperty.PropertyType;
                foreach (var attrItem in anyAttributes)
                {
                    if (attrItem.GetType() == typeof(KeyAttribute))
                    {
                        this.IsPrimaryKey = true;
                        this.IsRequired = true;
                    }
                    else if (attrItem.GetType() == typeof(ColumnAttribute))
                    {
                        this.Name = ((ColumnAttribute)attrItem).Name;
                    }
                    else if (attrItem.GetType() == typeof(RequiredAttribute))
                    {
                        this.IsRequired = true;
                    }
                    else if (attrItem.GetType() == typeof(MaxLengthAttribute))
                    {
                        this.MaxLenght = ((MaxLengthAttribute)attrItem).Length;
                    }
                }

                // Falls back to the CLR property name when there is no ColumnAttribute or its Name
                // is empty; the name is always emitted quoted, so its case is kept in the
                // database.
                if (String.IsNullOrEmpty(this.Name))
                    this.Name = entityProperty.Name;
            }

            public String GetDBDataType()
            {
                // long maps to bigint and int maps to integer.
                if (this.DataType == typeof(long))
                    return "bigint";
                else if (this.DataType == typeof(int))
                    return "integer";
                else if (this.DataType == typeof(byte[]))
                    return "bytea";
                else if (this.DataType == typeof(string))
                {
                    // MaxLength 64 gives "character varying(64)"; zero (no attribute) or a
                    // negative length gives unbounded text. Any type not listed here yields an
                    // empty string, which leaves the column type out of the statement.
                    if (this.MaxLenght > 0)
                        return "character varying(" + this.MaxLenght + ")";

                    return "character varying";
                }

                return String.Empty;
            }

            /// <summary>
            /// Supplies the DEFAULT literal used by GenerateAddColumnSQL: zero for both integer
            /// types, an empty string or an empty bytea otherwise, and an empty string for unlisted
            /// types.
            /// </summary>
            public String GetDefaultValue()
            {
                if (this.DataType == typeof(long) || this.DataType == typeof(int))
                    return "0";
                else if (this.DataType == typeof(string))
                {
                    return "''";
                }
                else if (this.DataType == typeof(byte[]))
                    return "''::bytea";

                return String.Empty;
            }

            public String GenerateAddColumnSQL(bool dropIfExist)
            {
                // Example for a required string of max 64 named X: ALTER TABLE fenrevia."T" ADD COLUMN
                // "X" character varying(64) DEFAULT ''; then SET NOT NULL. The default fills
                // existing rows before NOT NULL is applied.
                String query = "ALTER TABLE " + TableWithSchema + " ADD COLUMN \"" + this.Name + "\" " + GetDBDataType() + " DEFAULT " + GetDefaultValue() + ";";
                if (this.IsRequired)
                    query += (" " + "ALTER TABLE " + TableWithSchema + " ALTER COLUMN \"" + this.Name + "\" SET NOT NULL;");

                // With dropIfExist, DROP COLUMN IF EXISTS is placed first, so an existing column
                // of that name is removed with its data and then added afresh.
                if (dropIfExist)
                    query = GenerateDropColumnSQL() + query;

                return query;
            }

            public String GenerateDropColumnSQL()
            {
                // The trailing space keeps this statement separate when it is prepended to the ADD
                // statement.
                return "ALTER TABLE " + TableWithSchema + " DROP COLUMN IF EXISTS \"" + this.Name + "\"; ";
            }

            public String GenerateSQLForCreateTable()
            {
                // Unlike the add-column path, no DEFAULT clause is emitted here; NOT NULL follows
                // IsRequired, which a key also sets.
                return "\"" + this.Name + "\" " + this.GetDBDataType() + (this.IsRequired ? " NOT NULL" : String.Empty);
            }
        }

        /// <summary>
        /// Example: a type with Table("Tbl"), a Key long ID and a Required, MaxLength(32) string
        /// Name gives "ID" bigint NOT NULL, "Name" character varying(32) NOT NULL and CONSTRAINT
        /// "Tbl_pkey" PRIMARY KEY ("ID"), followed by an ALTER TABLE setting the owner.
        /// </summary>
        public String GetCreateTableSQL()
        {
            Type entityType = typeof(T);
            var tableAttr = entityType.GetCustomAttribute(typeof(TableAttribute));
            if (null == tableAttr)
                return null;

            String tableName = ((TableAttribute)tableAttr).Name;

            var query = "CREATE TABLE " + schema + ". \"" + tableName + "\" (";

            var colString = String.Empty;
            List<PropertyColumn> primaryKeyColumns = new List<PropertyColumn>();

            // GetProperties returns all public properties, inherited ones included, so each
            // becomes a column whether or not it is annotated; key columns enter the constraint in
            // the order met here.
            PropertyInfo[] properties = entityType.GetProperties();

            PropertyColumn newColumn;
            foreach (PropertyInfo prop in properties)
            {
                newColumn = new PropertyColumn(tableName, prop);

                if (newColumn.IsPrimaryKey)
                    primaryKeyColumns.Add(newColumn);

                // The separator goes before every column except the first.
                if (!String.IsNullOrEmpty(colString))
                    colString += ", ";

                colString += newColumn.GenerateSQLForCreateTable();
            }

            query += colString;

            if (primaryKeyColumns.Count > 0)
            {
                var pkColumnsString = String.Empty;
                foreach (var pkCol in primaryKeyColumns)
                {
                    if (!String.IsNullOrEmpty(pkColumnsString))
                        pkColumnsString += ", ";

                    pkColumnsString += "\"" + pkCol.Name + "\"";
                }

                if (!String.IsNullOrEmpty(pkColumnsString))
                {
                    query += ", CONSTRAINT \"" + tableName + "_pkey\" PRIMARY KEY (";
                    pkColumnsString += ")";
                    query += pkColumnsString;
                }
            }

            query += ");";

            // The owner statement is appended to the same command text, so both run in a single
            // execution by the caller.
            query += " " + "ALTER TABLE " + schema + ". \"" + tableName + "\" OWNER TO \"MAPUSER\";";

            return query;
        }

        public String GetDropTableSQL()
        {
            Type entityType = typeof(T);
            var tableAttr = entityType.GetCustomAttribute(typeof(TableAttribute));
            if (null == tableAttr)
                return null;

            // Plain DROP TABLE without IF EXISTS, so running it fails when the table is absent.
            String tableName = schema + ". \"" + ((TableAttribute)tableAttr).Name + "\"";

            return "DROP TABLE " + tableName + ";";
        }

        public String GetAddColumnsSQL(List<string> propertyNames)
        {
            Type entityType = typeof(T);
            var tableAttr = entityType.GetCustomAttribute(typeof(TableAttribute));
            if (null == tableAttr)
                return null;

            String tableName = ((TableAttribute)tableAttr).Name;
            String query = string.Empty;

            PropertyColumn newColumn;
            PropertyInfo prop;
            // Names without a matching public property are skipped silently; an empty list or no
            // matches gives an empty string, which callers test before executing.
            foreach (var propertyName in propertyNames)
            {
                prop = entityType.GetProperty(propertyName);
                if (prop != null)
                {
                    newColumn = new PropertyColumn(tableName, prop);
                    // Passing true makes each column dropped first if present, then re-added.
                    query += newColumn.GenerateAddColumnSQL(true);
                }
            }

            return query;
        }

        public String GetDropColumnsSQL(List<string> propertyNames)
        {
            Type entityType = typeof(T);
            var tableAttr = entityType.GetCustomAttribute(typeof(TableAttribute));
            if (null == tableAttr)
                return null;

            String tableName = ((TableAttribute)tableAttr).Name;
            String query = String.Empty;

            PropertyColumn newColumn;
            PropertyInfo prop;
            foreach (var propertyName in propertyNames)
            {
                // The property name is turned into the column name through its ColumnAttribute, so
                // callers pass CLR property names, not column names.
                prop = entityType.GetProperty(propertyName);
                if (prop != null)
                {
                    newColumn = new PropertyColumn(tableName, prop);
                    query += newColumn.GenerateDropColumnSQL();
                }
            }

            return query;
        }
    }
}
