/*
 * Runs the semantic merge tool's command-line entry point in-process on small C# samples and
 * checks its exit code, console text and the files it writes. The constructor writes four variants
 * of the shared Base sample into a folder owned by the test instance: the base itself, a copy with
 * Count moved after Remove, and two copies whose Count returns 2 or 3. Each test calls Run with a
 * set of options, and Run swaps the console streams for a buffer around Program.Main. The exit
 * codes asserted here are 0 for success, 1 for a conflict or a failed fallback, and 2 for a
 * refused command line or a parser that can't start.
 */
using System;
using System.IO;
using System.Text;

using Codice.CM.SemanticMerge.Gui;
using Xunit;

using static PlasticGui.Tests.SemanticEngineTests;

namespace PlasticGui.Tests
{
    /// <summary>
    /// xUnit runs the classes of the "ConfigFolder" collection one at a time. This matters because
    /// Run swaps the process-wide Console streams and one test changes the process-wide
    /// PLASTIC_CONFIG_FOLDER variable.
    /// </summary>
    [Collection("ConfigFolder")]
    public class SemanticMergeToolTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, named with
        /// a fresh GUID in "N" form (32 hex digits, no dashes).
        /// </summary>
        readonly string mDir = Path.Combine(Path.GetTempPath(), "semtool-" + Guid.NewGuid().ToString("N"));

        public SemanticMergeToolTests()
        {
            Directory.CreateDirectory(mDir);
            Write("base.cs", Base);
            // The inner Replace drops the Count line and the blank line after it, and the outer
            // one puts Count back after Remove. The file therefore differs from base only in where
            // Count sits, which DiffPrintsTheDifferences reports as a move.
            Write("moved.cs", Replace(Replace(Base, "        int Count() { return 1; }\n\n", ""),
                "        void Remove(int item) { }\n",
                "        void Remove(int item) { }\n\n        int Count() { return 1; }\n"));
            // two.cs and three.cs change the same method body in different ways, so merging them
            // against base conflicts on Count.
            Write("two.cs", Replace(Base, "return 1;", "return 2;"));
            Write("three.cs", Replace(Base, "return 1;", "return 3;"));
        }

        /// <summary>
        /// File.WriteAllText overwrites an existing file, so a test may rewrite a name the
        /// constructor already wrote.
        /// </summary>
        string Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(mDir, name), text);
            return Path.Combine(mDir, name);
        }

        /// <summary>
        /// Only builds the path and never checks that the file exists, which is why it also names
        /// outputs such as result.cs and info.txt.
        /// </summary>
        string P(string name)
        {
            return Path.Combine(mDir, name);
        }

        /// <summary>
        /// Error and normal output go to the same StringWriter, so messages from both streams land
        /// in one string in the order they were written. The streams are restored and output is
        /// filled in the finally block, so both happen even when Main throws.
        /// </summary>
        static int Run(out string output, params string[] args)
        {
            TextWriter previousOut = Console.Out;
            TextWriter previousError = Console.Error;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            Console.SetError(writer);
            try
            {
                return Program.Main(args);
            }
            finally
            {
                Console.SetOut(previousOut);
                Console.SetError(previousError);
                output = writer.ToString();
            }
        }

        [Fact]
        public void CleanMergeWritesTheResultFile()
        {
            string output;
            // This uses the short options. The long forms in the next test (--source,
            // --destination, --base, --result, --automatic) are the same options.
            int exitCode = Run(out output, "-s=" + P("moved.cs"), "-d=" + P("two.cs"),
                "-b=" + P("base.cs"), "-r=" + P("result.cs"), "-a", "--silent",
                "--mergeinfooutput=" + P("info.txt"));

            Assert.Equal(0, exitCode);
            string result = File.ReadAllText(P("result.cs"));
            // The clean result combines the destination's body change (return 2) with the source's
            // move (Remove now comes before Count).
            Assert.Contains("int Count() { return 2; }", result);
            Assert.True(result.IndexOf("void Remove") < result.IndexOf("int Count"));
            // Assert.Equal compares the whole file, so the info file must hold exactly this
            // colon-separated line with no trailing newline.
            Assert.Equal("tool=semantic:isAutomatic=True:conflictCount=0:manualConflictCount=0",
                File.ReadAllText(P("info.txt")));
        }

        [Fact]
        public void ConflictIsReportedWithANonZeroExitCode()
        {
            string output;
            int exitCode = Run(out output, "--source=" + P("three.cs"), "--destination=" + P("two.cs"),
                "--base=" + P("base.cs"), "--result=" + P("result.cs"), "--automatic",
                "--conflictsreportfile=" + P("report.txt"));

            // The conflict gives exit code 1, names the conflict kind and method on the console,
            // and leaves no result file behind. The report file holds a count for each conflict
            // kind.
            Assert.Equal(1, exitCode);
            Assert.Contains("ModifiedModified Count", output);
            Assert.False(File.Exists(P("result.cs")));
            Assert.Contains("ModifiedModified: 1", File.ReadAllText(P("report.txt")));
        }

        [Fact]
        public void ConfiguredAutomaticResolutionSolvesTheConflict()
        {
            string output;
            // The modifiedmodified-dst resolution takes the destination's side of the Count
            // conflict, so two.cs's return 2 wins and the exit code is 0.
            int exitCode = Run(out output, "-s=" + P("three.cs"), "-d=" + P("two.cs"),
                "-b=" + P("base.cs"), "-r=" + P("result.cs"), "-a",
                "--automaticresolution=modifiedmodified-dst");

            Assert.Equal(0, exitCode);
            Assert.Contains("int Count() { return 2; }", File.ReadAllText(P("result.cs")));
        }

        [Fact]
        public void DiffPrintsTheDifferences()
        {
            string output;
            // Without -b the tool diffs the two files instead of merging them, and prints one line
            // per difference.
            int exitCode = Run(out output, "-s=" + P("base.cs"), "-d=" + P("moved.cs"));

            Assert.Equal(0, exitCode);
            Assert.Equal("Moved method Count (PositionChanged, was Count)", output.Trim());
        }

        [Fact]
        public void ConfigFileArgumentsAndFileParamOrderAreRead()
        {
            // The tool reads this config file from the folder named by PLASTIC_CONFIG_FOLDER, and
            // the "#" line is ignored. Its modifiedmodified-src option makes the source (three.cs)
            // win, so the result has return 3.
            Write("semanticmergetool.conf", "# defaults\n--automaticresolution=modifiedmodified-src\n");
            string previous = Environment.GetEnvironmentVariable("PLASTIC_CONFIG_FOLDER");
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", mDir);
            try
            {
                string output;
                // The order b;s;d;r maps the four bare paths, in turn, to base, source,
                // destination and result.
                int exitCode = Run(out output, "--fileparamorder=b;s;d;r",
                    P("base.cs"), P("three.cs"), P("two.cs"), P("result.cs"), "-a");

                Assert.Equal(0, exitCode);
                Assert.Contains("int Count() { return 3; }", File.ReadAllText(P("result.cs")));
            }
            finally
            {
                // If the earlier value was null, setting it again removes the variable, which
                // leaves the process as it was before the test.
                Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", previous);
            }
        }

        [Fact]
        public void BadCommandLinesAreRefused()
        {
            string output;
            // Each refused command line exits with 2. A merge with a base but no -r is refused, as
            // is a source alone; the message names the missing destination.
            Assert.Equal(2, Run(out output, "-s=" + P("three.cs"), "-d=" + P("two.cs"), "-b=" + P("base.cs")));
            Assert.Contains("A merge needs a result file (-r).", output);

            Assert.Equal(2, Run(out output, "-s=" + P("base.cs")));
            Assert.Contains("destination", output);

            // An encoding name that can't be resolved is refused, and the message repeats the
            // name.
            Assert.Equal(2, Run(out output, "-s=" + P("three.cs"), "-d=" + P("two.cs"),
                "-b=" + P("base.cs"), "-r=" + P("result.cs"), "-e=no-such-encoding"));
            Assert.Contains("no-such-encoding", output);
        }
    

        [Fact]
        public void FallbackWithoutATextToolPrintsTheToolsMessage()
        {
            string output;
            // A source file that doesn't exist can't be diffed semantically, and with no text diff
            // tool configured the tool prints that message and exits with 1.
            Assert.Equal(1, Run(out output, "-s=" + P("nonexist.cs"), "-d=" + P("two.cs")));
            Assert.Contains("No diff tool is configured.", output);

            // A source that doesn't parse also ends with exit code 1 and writes no result file.
            Write("broken.cs", "class {");
            Assert.Equal(1, Run(out output, "-s=" + P("broken.cs"), "-d=" + P("two.cs"),
                "-b=" + P("base.cs"), "-r=" + P("result.cs")));
            Assert.False(File.Exists(P("result.cs")));
        }

        [Fact]
        public void AParserThatCantStartIsReported()
        {
            // No external-parser option is given for .php here, so the parser can't start and the
            // exit code is 2.
            Write("base.php", "<?php\nfunction a() { }\n");

            string output;
            Assert.Equal(2, Run(out output, "-s=" + P("base.php"), "-d=" + P("base.php")));
            Assert.Contains("The external parser couldn't be found.", output);
        }

        [Fact]
        public void ResultKeepsTheEncodingAndLineEnds()
        {
            Encoding latin1 = Encoding.Latin1;
            // The sample gets CRLF line ends and one non-ASCII character, which Latin-1 stores as
            // a single byte, so a change of encoding or line ends would change the bytes.
            string text = Base.Replace("\n", "\r\n").Replace("return 1;", "return 1; /* caf\u00e9 */");
            File.WriteAllBytes(P("base.txt.cs"), latin1.GetBytes(text));
            File.WriteAllBytes(P("src.txt.cs"), latin1.GetBytes(text.Replace("return 1;", "return 2;")));

            string output;
            // With -e=iso-8859-1 the inputs are read as Latin-1. The result must match the
            // expected bytes exactly, which shows that both the encoding and the CRLF line ends
            // were kept.
            Assert.Equal(0, Run(out output, "-s=" + P("src.txt.cs"), "-d=" + P("base.txt.cs"),
                "-b=" + P("base.txt.cs"), "-r=" + P("result.cs"), "-a", "-e=iso-8859-1"));
            Assert.Equal(latin1.GetBytes(text.Replace("return 1;", "return 2;")), File.ReadAllBytes(P("result.cs")));

            // -re=utf-16 changes only the result's encoding. Encoding.Unicode is little-endian
            // UTF-16, so the file must start with its two-byte preamble and hold the same text
            // after it.
            Assert.Equal(0, Run(out output, "-s=" + P("src.txt.cs"), "-d=" + P("base.txt.cs"),
                "-b=" + P("base.txt.cs"), "-r=" + P("result.cs"), "-a", "-e=iso-8859-1", "-re=utf-16"));
            byte[] result = File.ReadAllBytes(P("result.cs"));
            Assert.Equal(Encoding.Unicode.GetPreamble(), result[..2]);
            Assert.Equal(text.Replace("return 1;", "return 2;"), Encoding.Unicode.GetString(result, 2, result.Length - 2));
        }

        [Fact]
        public void SourcesOrderIsKeptWhenTheDestinationIsTheBase()
        {
            // The destination is the base, so every change comes from the source, and the result
            // must follow the source's new method order, including the added Four.
            Write("order-base.cs", Methods("One", "Two", "Three"));
            Write("order-src.cs", Methods("Two", "Three", "Four", "One"));

            string output;
            Assert.Equal(0, Run(out output, "-s=" + P("order-src.cs"), "-d=" + P("order-base.cs"),
                "-b=" + P("order-base.cs"), "-r=" + P("result.cs"), "-a"));
            // The lookbehind matches the word after each "void ", which lists the method names in
            // the order they appear in the result.
            Assert.Equal("Two Three Four One", string.Join(" ",
                System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(P("result.cs")), @"(?<=void )\w+")));
        }

        [Fact]
        public void ExternalParsersKeepTheLeadingTextOutOfTheFirstDeclaration()
        {
            // ExternalParser is expected next to the test binaries. Each case gives an extension,
            // the leading text that file type starts with, and the option that points the tool at
            // the parser.
            string parser = Path.Combine(AppContext.BaseDirectory, "ExternalParser");
            string[][] cases = {
                new[] { ".java", "package demo;\n", "-vm=" + parser },
                new[] { ".php", "<?php\n", "-ep=" + parser } };

            // The base has One then Two, the source swaps them, and the destination changes One's
            // return value. The leading text must stay at the top of the result instead of moving
            // with One, which starts the file in the base.
            foreach (string[] c in cases)
            {
                string one = "class One\n{\n    int a() { return 1; }\n}\n";
                string two = "class Two\n{\n}\n";
                Write("b" + c[0], c[1] + "\n" + one + "\n" + two);
                Write("s" + c[0], c[1] + "\n" + two + "\n" + one);
                Write("d" + c[0], c[1] + "\n" + one.Replace("return 1;", "return 2;") + "\n" + two);

                string output;
                Assert.Equal(0, Run(out output, "-s=" + P("s" + c[0]), "-d=" + P("d" + c[0]),
                    "-b=" + P("b" + c[0]), "-r=" + P("r" + c[0]), "-a", c[2]));
                string result = File.ReadAllText(P("r" + c[0]));
                Assert.StartsWith(c[1], result);
                // Two ends up before the changed One, so the result keeps both the source's
                // reordering and the destination's edit.
                Assert.True(result.IndexOf("class Two") < result.IndexOf("return 2;"));
            }
        }

        /// <summary>
        /// Builds class C with one method per name, in the given order. Each method prints its own
        /// name and is followed by a blank line.
        /// </summary>
        static string Methods(params string[] names)
        {
            string result = "class C\n{\n";
            foreach (string name in names)
                result += "    void " + name + "() { Console.WriteLine(\"" + name + "\"); }\n\n";
            return result + "}\n";
        }
    }
}
