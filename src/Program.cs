/*
 * Turns a generation mode, a table name and one or more column:type pairs from the command line
 * into generated text on standard output. Main parses the pairs into an ordered name-to-type
 * collection and passes it to the one CodeGenerator method that the mode selects. On success it
 * prints the result. A bad argument prints the usage text, and an ArgumentException raised during
 * generation prints its message; both go to standard error and return exit code 1.
 */
using System;
using System.Collections.Specialized;

namespace DAGenerator
{
    public static class Program
    {
        private const string s_Usage = "Usage: DAGenerator <entity|entity-entlib|da-method|insert-entlib|insert-ibatis|resultmap-ibatis> <table> <column>:<type> [<column>:<type> ...]";

        public static int Main(string[] args)
        {
            // At least three arguments are needed: the mode, the table and one column. A bare
            // mode, or a mode plus a table, is rejected before any parsing.
            if (args.Length < 3)
            {
                return Usage();
            }

            string tableName = args[1];
            NameValueCollection tableColumns = new NameValueCollection();
            for (int i = 2; i < args.Length; i++)
            {
                // The split is at the first colon, so "a:b:c" gives column "a" with type "b:c".
                int colon = args[i].IndexOf(':');
                if (colon < 0)
                {
                    return Usage();
                }
                // NameValueCollection keeps insertion order. Repeating a column name adds its type
                // to the existing entry instead of creating a second one.
                tableColumns.Add(args[i].Substring(0, colon), args[i].Substring(colon + 1));
            }

            string result;
            try
            {
                switch (args[0])
                {
                    case "entity":
                        result = CodeGenerator.GenerateEntityClass(tableName, tableColumns, false);
                        break;
                    case "entity-entlib":
                        result = CodeGenerator.GenerateEntityClass(tableName, tableColumns, true);
                        break;
                    case "da-method":
                        result = CodeGenerator.GenerateDAMethod(tableName, tableColumns);
                        break;
                    case "insert-entlib":
                        result = CodeGenerator.GenerateInsertForEntLib(tableName, tableColumns);
                        break;
                    case "insert-ibatis":
                        result = CodeGenerator.GenerateInsertForIBatis(tableName, tableColumns);
                        break;
                    case "resultmap-ibatis":
                        result = CodeGenerator.GenerateResultMapForIBatis(tableName, tableColumns);
                        break;
                    default:
                        return Usage();
                }
            }
            catch (ArgumentException e)
            {
                // An unknown type such as "integer" reaches here as TypeTransformer's
                // ArgumentException, so the user sees only its message.
                Console.Error.WriteLine(e.Message);
                return 1;
            }

            // Output is written only after generation succeeds, so a failure leaves standard
            // output empty.
            Console.WriteLine(result);
            return 0;
        }

        private static int Usage()
        {
            Console.Error.WriteLine(s_Usage);
            return 1;
        }
    }
}
