/*
 * Pins fragments of the text each CodeGenerator method produces for one shared three-column table,
 * and checks TypeTransformer's lookup rules. Every test builds fresh columns from Columns() and
 * checks for substrings. Formatting outside the asserted fragments may change freely. The asserted
 * fragments, including the exact CRLF and tab runs in the XML tests, must stay as they are.
 */
using System;
using System.Collections.Specialized;
using Xunit;

namespace DAGenerator.Tests
{
    public class CodeGeneratorTests
    {
        /// <summary>
        /// The columns cover a value type (int), a string (nvarchar) and a byte array (image), in
        /// this order, which the list-shaped assertions depend on. The names are lowercase so the
        /// tests can check capitalisation.
        /// </summary>
        private static NameValueCollection Columns()
        {
            NameValueCollection columns = new NameValueCollection();
            columns.Add("id", "int");
            columns.Add("name", "nvarchar");
            columns.Add("photo", "image");
            return columns;
        }

        [Fact]
        public void EntityClassHasTypedFieldsAndProperties()
        {
            // Given the lowercase "customer", the test expects the class "Customer" and the field
            // "m_Id", so the generator must capitalise names.
            string code = CodeGenerator.GenerateEntityClass("customer", Columns(), false);

            Assert.Contains("public class Customer", code);
            Assert.Contains("private int m_Id;", code);
            Assert.Contains("public string Name", code);
            Assert.Contains("public byte[] Photo", code);
            // Passing false must leave out the attributes that the entlib variant adds.
            Assert.DoesNotContain("DataMapping", code);
        }

        [Fact]
        public void EntityClassForEntLibHasDataMappingAttributes()
        {
            string code = CodeGenerator.GenerateEntityClass("customer", Columns(), true);

            // The expected DbType names follow TypeTransformer: int gives Int32, nvarchar gives
            // String, and image gives Binary.
            Assert.Contains("[DataMapping(\"Id\", DbType.Int32)]", code);
            Assert.Contains("[DataMapping(\"Name\", DbType.String)]", code);
            Assert.Contains("[DataMapping(\"Photo\", DbType.Binary)]", code);
        }

        [Fact]
        public void DAMethodSetsEveryParameter()
        {
            string code = CodeGenerator.GenerateDAMethod("customer", Columns());

            Assert.Contains("public void InsertCustomer(Customer entity)", code);
            Assert.Contains("DataCommandManager.GetDataCommand(\"InsertCustomer\")", code);
            // Each parameter is the column name with an "@" prefix, and its value is read from the
            // entity property of the same name.
            Assert.Contains("command.SetParameterValue(\"@Id\", entity.Id);", code);
            Assert.Contains("command.SetParameterValue(\"@Photo\", entity.Photo);", code);
            Assert.Contains("command.ExecuteNonQuery();", code);
        }

        [Fact]
        public void InsertForEntLibListsColumnsAndTypedParameters()
        {
            string xml = CodeGenerator.GenerateInsertForEntLib("Customer", Columns());

            Assert.Contains("<dataCommand name=\"InsertCustomer\"", xml);
            // CRLF plus three tabs must separate the bracketed names. The last name has no
            // trailing comma, and the VALUES list on the next assertion follows the same pattern.
            Assert.Contains("([Id],\r\n\t\t\t[Name],\r\n\t\t\t[Photo]\r\n", xml);
            Assert.Contains("@Id,\r\n\t\t\t@Name,\r\n\t\t\t@Photo\r\n", xml);
            Assert.Contains("<param name=\"@Id\" dbType=\"Int32\" />", xml);
            Assert.Contains("<param name=\"@Name\" dbType=\"String\" />", xml);
            // Photo's param must come directly before the closing tag, so parameters follow column
            // order with Photo last.
            Assert.Contains("<param name=\"@Photo\" dbType=\"Binary\" />\r\n\t</parameters>", xml);
        }

        [Fact]
        public void InsertForIBatisListsColumnsAndParameters()
        {
            string xml = CodeGenerator.GenerateInsertForIBatis("Customer", Columns());

            Assert.Contains("<insert id=\"InsertCustomer\" parameterClass=\"Customer\">", xml);
            Assert.Contains("[Id],\r\n\t[Name],\r\n\t[Photo]\r\n", xml);
            Assert.Contains("#Id#,\r\n\t#Name#,\r\n\t#Photo#\r\n", xml);
            // CRLF is normalised to LF first, so this check holds for either line ending. It also
            // requires that nothing follows the closing sqlMap tag.
            Assert.EndsWith("</statements>\n</sqlMap>", xml.Replace("\r\n", "\n"));
        }

        [Fact]
        public void ResultMapForIBatisHasOneResultPerColumn()
        {
            string xml = CodeGenerator.GenerateResultMapForIBatis("Customer", Columns());

            Assert.StartsWith("<resultMap id=\"resultMap_Customer\" class=\"Customer\">", xml);
            // dbType repeats the input type name, while type is the CLR type name, so image
            // appears as "Byte[]".
            Assert.Contains("<result column=\"Id\" property=\"Id\" dbType=\"int\" type=\"Int32\"/>", xml);
            Assert.Contains("<result column=\"Name\" property=\"Name\" dbType=\"nvarchar\" type=\"String\"/>", xml);
            Assert.Contains("<result column=\"Photo\" property=\"Photo\" dbType=\"image\" type=\"Byte[]\"/>", xml);
        }

        [Fact]
        public void TypeTransformerMapsKnownTypesInAnyCaseAndRejectsUnknown()
        {
            Assert.Equal(typeof(Int64), TypeTransformer.ToCSharpType("bigint"));
            Assert.Equal("Int64", TypeTransformer.ToAdoDbType("bigint"));
            Assert.Equal(typeof(String), TypeTransformer.ToCSharpType("char"));
            Assert.Equal("AnsiStringFixedLength", TypeTransformer.ToAdoDbType("char"));
            Assert.Equal(typeof(Byte[]), TypeTransformer.ToCSharpType("rowversion"));
            Assert.Equal("Binary", TypeTransformer.ToAdoDbType("rowversion"));
            Assert.Equal(typeof(DateTime), TypeTransformer.ToCSharpType("date"));
            Assert.Equal("Date", TypeTransformer.ToAdoDbType("date"));
            // The mixed-case inputs "Money" and "NVarChar" confirm that lookups ignore case.
            Assert.Equal(typeof(Decimal), TypeTransformer.ToCSharpType("Money"));
            Assert.Equal("String", TypeTransformer.ToAdoDbType("NVarChar"));

            // "integer" is not an alias; only "int" is. The lookup must throw with the exact
            // message that Program prints.
            ArgumentException error = Assert.Throws<ArgumentException>(() => TypeTransformer.ToAdoDbType("integer"));
            Assert.Equal("Unknown database type: integer", error.Message);
        }
    }
}
