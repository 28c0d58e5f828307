using System;
using System.IO;

using Codice.CM.SemanticMerge.Gui;
using Xunit;

using static PlasticGui.Tests.SemanticEngineTests;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class SemanticMergeToolTests
    {
        readonly string mDir = Path.Combine(Path.GetTempPath(), "semtool-" + Guid.NewGuid().ToString("N"));

        public SemanticMergeToolTests()
        {
            Directory.CreateDirectory(mDir);
            Write("base.cs", Base);
            Write("moved.cs", Replace(Replace(Base, "        int Count() { return 1; }\n\n", ""),
                "        void Remove(int item) { }\n",
                "        void Remove(int item) { }\n\n        int Count() { return 1; }\n"));
            Write("two.cs", Replace(Base, "return 1;", "return 2;"));
            Write("three.cs", Replace(Base, "return 1;", "return 3;"));
        }

        string Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(mDir, name), text);
            return Path.Combine(mDir, name);
        }

        string P(string name)
        {
            return Path.Combine(mDir, name);
        }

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
            int exitCode = Run(out output, "-s=" + P("moved.cs"), "-d=" + P("two.cs"),
                "-b=" + P("base.cs"), "-r=" + P("result.cs"), "-a", "--silent",
                "--mergeinfooutput=" + P("info.txt"));

            Assert.Equal(0, exitCode);
            string result = File.ReadAllText(P("result.cs"));
            Assert.Contains("int Count() { return 2; }", result);
            Assert.True(result.IndexOf("void Remove") < result.IndexOf("int Count"));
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

            Assert.Equal(1, exitCode);
            Assert.Contains("ModifiedModified Count", output);
            Assert.False(File.Exists(P("result.cs")));
            Assert.Contains("ModifiedModified: 1", File.ReadAllText(P("report.txt")));
        }

        [Fact]
        public void ConfiguredAutomaticResolutionSolvesTheConflict()
        {
            string output;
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
            int exitCode = Run(out output, "-s=" + P("base.cs"), "-d=" + P("moved.cs"));

            Assert.Equal(0, exitCode);
            Assert.Equal("Moved method Count (PositionChanged, was Count)", output.Trim());
        }

        [Fact]
        public void ConfigFileArgumentsAndFileParamOrderAreRead()
        {
            Write("semanticmergetool.conf", "# defaults\n--automaticresolution=modifiedmodified-src\n");
            string previous = Environment.GetEnvironmentVariable("PLASTIC_CONFIG_FOLDER");
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", mDir);
            try
            {
                string output;
                int exitCode = Run(out output, "--fileparamorder=b;s;d;r",
                    P("base.cs"), P("three.cs"), P("two.cs"), P("result.cs"), "-a");

                Assert.Equal(0, exitCode);
                Assert.Contains("int Count() { return 3; }", File.ReadAllText(P("result.cs")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", previous);
            }
        }

        [Fact]
        public void BadCommandLinesAreRefused()
        {
            string output;
            Assert.Equal(2, Run(out output, "-s=" + P("three.cs"), "-d=" + P("two.cs"), "-b=" + P("base.cs")));
            Assert.Contains("A merge needs a result file (-r).", output);

            Assert.Equal(2, Run(out output, "-s=" + P("base.cs")));
            Assert.Contains("destination", output);

            Assert.Equal(2, Run(out output, "-s=" + P("three.cs"), "-d=" + P("two.cs"),
                "-b=" + P("base.cs"), "-r=" + P("result.cs"), "-e=no-such-encoding"));
            Assert.Contains("no-such-encoding", output);
        }
    }
}
