/*
 * Turns a table name and a collection of column names mapped to database type names into generated
 * source text: a C# entity class and an insert method built as CodeDom trees and rendered by the
 * C# provider, plus XML insert commands and a result map filled in from string templates. Every
 * generator capitalizes only the first character of each column name, so property, parameter and
 * mapped names line up across outputs. The table name is capitalized for the class and method
 * names but passed unchanged into the XML templates. No method keeps state between calls.
 */
using System;
using System.Text;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.IO;
using System.Collections.Specialized;

namespace DAGenerator
{
    public static class CodeGenerator
    {
        #region Templates

        /// <summary>
        /// Has no closing sqlMap tag; GenerateInsertForIBatis appends it after substituting the
        /// placeholders.
        /// </summary>
        private static string s_InsertConfigTemplate = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<sqlMap namespace=""$TableName"" xmlns=""http://ibatis.apache.org/mapping""
	xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
<statements>
<insert id=""Insert$TableName"" parameterClass=""$TableName"">
	INSERT INTO [dbo].[$TableName]
	(
	$Columns)
	VALUES
	(
	$Parameters)
</insert>
</statements>
";

        /// <summary>
        /// $ParameterDefinations receives one param element per column, with names matching the
        /// @-prefixed values in $Parameters.
        /// </summary>
        private const string s_InsertConfigTemplateForEntLib = @"<dataCommand name=""Insert$TableName"" database="""" commandType=""Text"">
	<commandText>
		<![CDATA[
			INSERT INTO dbo.[$TableName] 
			($Columns)
			VALUES
			(
			$Parameters)
			]]>
	</commandText>
	<parameters>
		$ParameterDefinations</parameters>
</dataCommand>";

        private const string s_ResultMapTemplate = @"<resultMap id=""resultMap_$TableName"" class=""$TableName"">
		$Results</resultMap>";

        /// <summary>
        /// Repeated once per column, and each copy gets the capitalized name as both the column and
        /// the property.
        /// </summary>
        private const string s_ResultTemplate = @"<result column=""$ColumnName"" property=""$ColumnName"" dbType=""$DBType"" type=""$CLRType""/>
";

        #endregion

        /// <summary>
        /// Emits a public class with a private m_ field and a public non-virtual property for each
        /// column. For example, "orderId" becomes field m_OrderId and property OrderId. An empty
        /// table or column name makes Substring throw, while a one-character name works because
        /// Substring(1, 0) returns an empty string.
        /// </summary>
        public static string GenerateEntityClass(string tableName, NameValueCollection tableColumns, bool isForEntLib)
        {
            string csName = tableName.Substring(0, 1).ToUpper() + tableName.Substring(1, tableName.Length - 1);
            CodeTypeDeclaration targetClass = new CodeTypeDeclaration(csName);
            targetClass.Attributes = MemberAttributes.Public;
            targetClass.IsClass = true;

            // AllKeys holds one entry per distinct key, so a duplicated column name appears once,
            // and the indexer returns its values joined by commas.
            foreach (string colName in tableColumns.AllKeys)
            {
                string colNameCS = colName.Substring(0, 1).ToUpper() + colName.Substring(1, colName.Length - 1);

                string colDBType = tableColumns[colName];

                CodeMemberField fieldCode = new CodeMemberField(new CodeTypeReference(TypeTransformer.ToCSharpType(colDBType)),
                    "m_" + colNameCS);

                targetClass.Members.Add(fieldCode);

                CodeMemberProperty propertyCode = new CodeMemberProperty();
                propertyCode.Name = colNameCS;
                propertyCode.Type = new CodeTypeReference(TypeTransformer.ToCSharpType(colDBType));

                propertyCode.Attributes = MemberAttributes.Public | MemberAttributes.Final;
                // A null target object makes the provider write the bare field name, so the getter
                // and setter read and write the backing field declared above.
                propertyCode.GetStatements.Add(
                    new CodeMethodReturnStatement(
                    new CodeFieldReferenceExpression(
                            null,
                            "m_" + colNameCS)));
                propertyCode.SetStatements.Add(
                    new CodeAssignStatement(
                            new CodeFieldReferenceExpression(
                            null,
                            "m_" + colNameCS),
                            new CodePropertySetValueReferenceExpression()));

                // Adds [DataMapping("OrderId", DbType.X)], where X is the text returned by
                // ToAdoDbType, used as a member name of DbType.
                if (isForEntLib)
                {
                    propertyCode.CustomAttributes.Add(new CodeAttributeDeclaration(
                        new CodeTypeReference("DataMapping"),
                        new CodeAttributeArgument(new CodePrimitiveExpression(colNameCS)),
                        new CodeAttributeArgument(new CodePropertyReferenceExpression(new CodeTypeReferenceExpression("DbType"), TypeTransformer.ToAdoDbType(colDBType)))));
                }

                targetClass.Members.Add(propertyCode);
            }

            CodeDomProvider compiler = new CSharpCodeProvider();

            using (StringWriter sw = new StringWriter())
            using (IndentedTextWriter tw = new IndentedTextWriter(sw, " "))
            {
                // Only the type is written, with no namespace or using directives, so the caller
                // must place the text in a suitable file.
                compiler.GenerateCodeFromType(targetClass, tw, new CodeGeneratorOptions());
                tw.Flush();
                string result = sw.ToString();
                // The text has already been captured, so closing the writers here cannot affect
                // the result.
                tw.Close();
                return result;
            }
        }

        public static string GenerateDAMethod(string tableName, NameValueCollection tableColumns)
        {
            string csName = tableName.Substring(0, 1).ToUpper() + tableName.Substring(1);
            string methodName = "Insert" + csName;
            CodeMemberMethod targetMethod = new CodeMemberMethod();
            targetMethod.Name = methodName;
            targetMethod.Attributes = MemberAttributes.Public | MemberAttributes.Final;
            targetMethod.Parameters.Add(new CodeParameterDeclarationExpression(new CodeTypeReference(csName), "entity"));

            CodeVariableDeclarationStatement declareStatement =
                new CodeVariableDeclarationStatement("DataCommand", "command");
            declareStatement.InitExpression =
                new CodeMethodInvokeExpression(
                    new CodeMethodReferenceExpression(
                    new CodeTypeReferenceExpression("DataCommandManager"),
                    "GetDataCommand"),
                    new CodePrimitiveExpression(methodName));

            targetMethod.Statements.Add(declareStatement);

            // Each loop pass appends one SetParameterValue call, so the statements follow column
            // order, sitting between the declaration and the execute call.
            foreach (string colName in tableColumns.AllKeys)
            {
                string paramName = colName.Substring(0, 1).ToUpper() + colName.Substring(1);

                CodeMethodInvokeExpression argInvoker = new CodeMethodInvokeExpression();
                argInvoker.Method = new CodeMethodReferenceExpression(
                    new CodeVariableReferenceExpression("command"), "SetParameterValue");
                argInvoker.Parameters.Add(new CodePrimitiveExpression("@" + paramName));
                argInvoker.Parameters.Add(new CodePropertyReferenceExpression(
                    new CodeArgumentReferenceExpression("entity"), paramName));
                targetMethod.Statements.Add(argInvoker);
            }

            CodeMethodInvokeExpression executeInvoker = new CodeMethodInvokeExpression();
            executeInvoker.Method = new CodeMethodReferenceExpression(new CodeVariableReferenceExpression("command"), "ExecuteNonQuery");
            targetMethod.Statements.Add(executeInvoker);

            CodeDomProvider compiler = new CSharpCodeProvider();

            using (StringWriter sw = new StringWriter())
            using (IndentedTextWriter tw = new IndentedTextWriter(sw, "  "))
            {
                compiler.GenerateCodeFromMember(targetMethod, tw, new CodeGeneratorOptions());
                tw.Flush();
                string result = sw.ToString();
                tw.Close();
                return result;

            }
        }

        /// <summary>
        /// The loop stops one short of the last column so that column can be written without a
        /// trailing comma. For columns "id" and "name", the column list becomes
        /// "[Id],\r\n\t\t\t[Name]\r\n\t\t\t". An empty collection throws at AllKeys[-1].
        /// </summary>
        public static string GenerateInsertForEntLib(string tableName, NameValueCollection tableColumns)
        {
            StringBuilder columns = new StringBuilder(1024);
            StringBuilder parameters = new StringBuilder(1024);
            StringBuilder paramDefinations = new StringBuilder(1024);

            int i;
            string colName, dbColName;
            for (i = 0; i < tableColumns.AllKeys.Length - 1; i++)
            {
                colName = tableColumns.AllKeys[i];
                dbColName = colName.Substring(0, 1).ToUpper() + colName.Substring(1);

                columns.AppendFormat("[{0}],\r\n\t\t\t", dbColName);
                parameters.AppendFormat("@{0},\r\n\t\t\t", dbColName);
                paramDefinations.AppendFormat("<param name=\"@{0}\" dbType=\"{1}\" />\r\n\t\t",
                    dbColName, TypeTransformer.ToAdoDbType(tableColumns[colName]));
            }
            // Handles the last, or only, column. Its param element ends with a single tab, which
            // lines up the closing parameters tag.
            colName = tableColumns.AllKeys[tableColumns.AllKeys.Length - 1];
            dbColName = colName.Substring(0, 1).ToUpper() + colName.Substring(1);

            columns.AppendFormat("[{0}]\r\n\t\t\t", dbColName);
            parameters.AppendFormat("@{0}\r\n\t\t\t", dbColName);
            paramDefinations.AppendFormat("<param name=\"@{0}\" dbType=\"{1}\" />\r\n\t",
                dbColName, TypeTransformer.ToAdoDbType(tableColumns[colName]));

            // Replacing "$Parameters" leaves "$ParameterDefinations" intact because the character
            // after "Parameter" differs, so the replacement order does not corrupt the later
            // placeholder.
            string configXml = s_InsertConfigTemplateForEntLib
                .Replace("$TableName", tableName)
                .Replace("$Columns", columns.ToString())
                .Replace("$Parameters", parameters.ToString())
                .Replace("$ParameterDefinations", paramDefinations.ToString());

            return configXml;
        }

        /// <summary>
        /// Same last-column split as GenerateInsertForEntLib, but values use the #Name# inline form
        /// that refers to properties of the parameter class. An empty collection throws in the same
        /// way.
        /// </summary>
        public static string GenerateInsertForIBatis(string tableName, NameValueCollection tableColumns)
        {
            StringBuilder columns = new StringBuilder(1024);
            StringBuilder parameters = new StringBuilder(1024);

            int i;
            string colName, csColName;
            for (i = 0; i < tableColumns.AllKeys.Length - 1; i++)
            {
                colName = tableColumns.AllKeys[i];
                csColName = colName.Substring(0, 1).ToUpper() + colName.Substring(1);

                columns.AppendFormat("[{0}],\r\n\t", csColName);
                parameters.AppendFormat("#{0}#,\r\n\t", csColName);
            }
            colName = tableColumns.AllKeys[tableColumns.AllKeys.Length - 1];
            csColName = colName.Substring(0, 1).ToUpper() + colName.Substring(1);

            columns.AppendFormat("[{0}]\r\n\t", csColName);
            parameters.AppendFormat("#{0}#\r\n\t", csColName);

            // The closing tag is concatenated after the replacements, completing the document the
            // template leaves open.
            string configXml = (s_InsertConfigTemplate
                .Replace("$TableName", tableName)
                .Replace("$Columns", columns.ToString())
                .Replace("$Parameters", parameters.ToString()))
                + "</sqlMap>";

            return configXml;

        }

        /// <summary>
        /// Unlike the insert generators, this walks every column in one loop. An empty collection
        /// yields an empty $Results and does not throw.
        /// </summary>
        public static string GenerateResultMapForIBatis(string tableName, NameValueCollection tableColumns)
        {
            StringBuilder results = new StringBuilder(1024);

            int i;
            string colName, colCSName, colDBType, colCLRType, result;
            for (i = 0; i < tableColumns.AllKeys.Length; i++)
            {
                colName = tableColumns.AllKeys[i];
                colCSName = colName.Substring(0, 1).ToUpper() + colName.Substring(1);
                colDBType = tableColumns[colName];
                // Name gives the short type name, for example "Int32" rather than "System.Int32",
                // while the dbType attribute keeps the raw database type text.
                colCLRType = TypeTransformer.ToCSharpType(tableColumns[colName]).Name;
                result = s_ResultTemplate.Replace("$ColumnName", colCSName)
                    .Replace("$DBType", colDBType)
                    .Replace("$CLRType", colCLRType);
                results.Append(result);

                // Each result line already ends in a newline, so the tabs indent the next entry.
                // The last entry gets none, leaving the closing resultMap tag at the template's
                // own position.
                if (i < tableColumns.AllKeys.Length - 1)
                {
                    results.Append("\t\t");
                }
            }

            string resultMap = s_ResultMapTemplate.Replace("$TableName", tableName)
                .Replace("$Results", results.ToString());

            return resultMap;
        }
    }
}
