/*
 * Runs Program.Main in-process with standard output and error redirected to string writers. It
 * checks one successful run and two failed runs by exit code and printed text.
 */
using System;
using System.IO;
using Xunit;

namespace DAGenerator.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainWritesGeneratedTextAndRejectsMistakes()
        {
            TextWriter output = Console.Out;
            TextWriter error = Console.Error;
            StringWriter outWriter = new StringWriter();
            StringWriter errWriter = new StringWriter();
            try
            {
                Console.SetOut(outWriter);
                Console.SetError(errWriter);

                Assert.Equal(0, Program.Main(new string[] { "entity-entlib", "customer", "Id:int", "Name:nvarchar" }));
                Assert.Contains("[DataMapping(\"Name\", DbType.String)]", outWriter.ToString());

                Assert.Equal(1, Program.Main(new string[] { "entity", "customer", "Id" }));
                Assert.StartsWith("Usage: DAGenerator", errWriter.ToString());
                // Both failures append to the same error writer, so this second check uses
                // Contains rather than StartsWith.
                Assert.Equal(1, Program.Main(new string[] { "entity", "customer", "Id:integer" }));
                Assert.Contains("Unknown database type: integer", errWriter.ToString());
            }
            finally
            {
                // Restoring the original writers in finally keeps a failed assertion from leaving
                // the console redirected for later tests.
                Console.SetOut(output);
                Console.SetError(error);
            }
        }
    }
}
