/*
 * These tests run the JSTrace entry point in-process on temporary .js files, then check the
 * sibling .trace.js it writes and what it prints. Each test instance gets its own temporary
 * directory, which Dispose deletes. Start swaps Console.Out around the call so the output can be
 * compared, and Lines builds the expected text.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace JSTrace.Tests
{
    public class ProgramTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            // The recursive delete also removes the written trace files and any subfolders.
            Directory.Delete(dir, true);
        }

        // Starts the program as a user's start would, and returns what it printed.
        private static string Start(string file)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // The entry point takes a single string array, so that array is wrapped in the
                // object array of arguments.
                Assembly.Load("JSTrace").EntryPoint.Invoke(null, new object[] { new[] { file } });
            }
            finally
            {
                // Restoring in finally keeps a throwing run from leaving later tests writing into
                // this StringWriter.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static string Lines(params string[] lines)
        {
            // Every line, the last included, ends with a newline; Lines("a", "b") gives "a",
            // newline, "b", newline.
            return string.Join(Environment.NewLine, lines) + Environment.NewLine;
        }

        [Fact]
        public void WritesALogLineAfterEachFunction()
        {
            string file = Path.Combine(dir, "app.js");
            File.WriteAllText(file, Lines(
                "function add(a, b) {",
                "  function now() {",
                "function log(msg) /*ignore parms*/ {",
                "var f = function (x) {",
                "functions = 3;",
                "function one(a) { return a; }",
                "function two(b)",
                "{"));

            // A successful run prints nothing.
            Assert.Equal("", Start(file));

            // Only named function headers get a log line, which is placed after the opening brace
            // and adds each parameter with +. The one-line body is split after its brace, and
            // two(b) logs after the separate "{" line.
            Assert.Equal(Lines(
                "function add(a, b) {",
                "    console.log('add(a, b) ' + a +  ' - ' +  b );",
                "  function now() {",
                "    console.log('now() ');",
                "function log(msg) /*ignore parms*/ {",
                "    console.log('log(msg)  ');",
                "var f = function (x) {",
                "functions = 3;",
                "function one(a) {",
                "    console.log('one(a) ' + a );",
                " return a; }",
                "function two(b)",
                "{",
                "    console.log('two(b) ' + b );"), File.ReadAllText(Path.Combine(dir, "app.trace.js")));
        }

        [Fact]
        public void KeepsNamesThatHoldTheFunctionNameOrJs()
        {
            // The folder name contains ".js" and the parameter contains the function name, and
            // both must survive unchanged.
            string folder = Directory.CreateDirectory(Path.Combine(dir, "three.js")).FullName;
            File.WriteAllText(Path.Combine(folder, "app.js"), Lines("function set(settings) {"));

            Start(Path.Combine(folder, "app.js"));

            Assert.Equal(Lines("function set(settings) {", "    console.log('set(settings) ' + settings );"),
                File.ReadAllText(Path.Combine(folder, "app.trace.js")));
        }

        [Fact]
        public void ReportsAFileThatCannotBeRead()
        {
            string file = Path.Combine(dir, "missing.js");

            string printed = Start(file);

            Assert.StartsWith("The file could not be read:" + Environment.NewLine, printed);
            Assert.Contains(file, printed);
            // A failed read writes no trace file.
            Assert.False(File.Exists(Path.Combine(dir, "missing.trace.js")));
        }
    }
}
