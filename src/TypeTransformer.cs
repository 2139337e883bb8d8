/*
 * Maps database column type names to a CLR type and an ADO.NET DbType, ignoring case. The static
 * constructor fills one shared dictionary through Add before any lookup can run. ToCSharpType and
 * ToAdoDbType both go through Find, which throws ArgumentException for a name that is not in the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DAGenerator
{
    public static class TypeTransformer
    {
        /// <summary>
        /// Keys compare with OrdinalIgnoreCase, so "Money" and "NVarChar" resolve like their
        /// lowercase forms. Each value holds the CLR type as Key and the DbType as Value.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<Type, DbType>> s_Types =
            new Dictionary<string, KeyValuePair<Type, DbType>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Each alias may appear only once across all these calls. Dictionary.Add throws on a
        /// duplicate key, which would fail the type initializer and make every later use of the
        /// class throw TypeInitializationException.
        /// </summary>
        static TypeTransformer()
        {
            Add(typeof(Int64), DbType.Int64, "bigint");
            Add(typeof(Byte[]), DbType.Binary, "binary", "varbinary", "image", "timestamp", "rowversion");
            Add(typeof(Boolean), DbType.Boolean, "bit");
            // Several names share the String CLR type but keep distinct DbType values: char and
            // varchar are Ansi, nchar and nvarchar are Unicode, and the "char" forms are
            // fixed-length.
            Add(typeof(String), DbType.AnsiStringFixedLength, "char");
            Add(typeof(String), DbType.AnsiString, "varchar", "text");
            Add(typeof(String), DbType.StringFixedLength, "nchar");
            Add(typeof(String), DbType.String, "nvarchar", "ntext");
            Add(typeof(String), DbType.Xml, "xml");
            Add(typeof(DateTime), DbType.Date, "date");
            Add(typeof(DateTime), DbType.DateTime, "datetime", "smalldatetime");
            Add(typeof(DateTime), DbType.DateTime2, "datetime2");
            Add(typeof(DateTimeOffset), DbType.DateTimeOffset, "datetimeoffset");
            Add(typeof(TimeSpan), DbType.Time, "time");
            Add(typeof(Decimal), DbType.Decimal, "decimal", "numeric", "money", "smallmoney");
            Add(typeof(Double), DbType.Double, "float");
            Add(typeof(Single), DbType.Single, "real");
            Add(typeof(Int32), DbType.Int32, "int");
            Add(typeof(Int16), DbType.Int16, "smallint");
            Add(typeof(Byte), DbType.Byte, "tinyint");
            Add(typeof(Guid), DbType.Guid, "uniqueidentifier");
            Add(typeof(Object), DbType.Object, "sql_variant");
        }

        public static Type ToCSharpType(string dbType)
        {
            return Find(dbType).Key;
        }

        public static string ToAdoDbType(string dbType)
        {
            // DbType.ToString gives the enum member name as text, for example "char" yields
            // "AnsiStringFixedLength".
            return Find(dbType).Value.ToString();
        }

        private static void Add(Type clrType, DbType adoType, params string[] dbTypes)
        {
            foreach (string dbType in dbTypes)
            {
                s_Types.Add(dbType, new KeyValuePair<Type, DbType>(clrType, adoType));
            }
        }

        private static KeyValuePair<Type, DbType> Find(string dbType)
        {
            KeyValuePair<Type, DbType> mapping;
            // A null name makes TryGetValue throw ArgumentNullException instead of this message;
            // that exception is still an ArgumentException.
            if (!s_Types.TryGetValue(dbType, out mapping))
            {
                throw new ArgumentException("Unknown database type: " + dbType);
            }
            return mapping;
        }
    }
}
