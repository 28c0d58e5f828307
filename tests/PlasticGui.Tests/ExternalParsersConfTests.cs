/*
 * Checks how entries in externalparsers.conf pick and run an external semantic parser. Each test
 * calls WithConf, which writes a one-line conf into a fresh temporary folder and points
 * PLASTIC_CONFIG_FOLDER at it. Inside that scope the test asks SemanticParserCache for an External
 * parser for the configured extension. The outcomes covered are a full parse, an executable that
 * can't be found, and a process that never removes its .flag file. The ConfigFolder collection
 * keeps these tests from running in parallel with other classes in that collection, since the
 * environment variable is process-wide.
 */
using System;
using System.IO;

using Codice.CM.SemanticMerge;
using Codice.Tree;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class ExternalParsersConfTests
    {
        /// <summary>
        /// Path of the ExternalParser executable copied beside the test assemblies; the first
        /// test's conf line maps .sample to this command.
        /// </summary>
        static readonly string StandIn = Path.Combine(AppContext.BaseDirectory, "ExternalParser");

        [Fact]
        public void ConfiguredExtensionIsParsedByTheConfiguredParser()
        {
            // Only top-level declarations are expected as children, so the run() method nested
            // inside the namespace must not appear in the child names.
            string code = "namespace Sample\n{\n    run() { }\n}\nstruct Item { }\n";

            WithConf(".sample=" + StandIn, () =>
            {
                Assert.Equal(Language.External, LanguageGetter.GetLanguage(".sample"));

                IParser parser = SemanticParserCache.GetSemanticParser(
                    new LanguageInfo(Language.External, ".sample"));
                TreeNode root = parser.Parse(code);

                // The node texts must add up to the input exactly, with every character of the
                // source covered by the tree.
                Assert.Equal(code, root.GetFullText());
                Assert.Equal(new[] { "Sample", "Item" }, ExternalParserTests.GetChildNames(root));
            });
        }

        [Fact]
        public void ConfLineNamingAMissingParserIsReported()
        {
            // The path doesn't exist, and the trailing --fast shows that arguments after the
            // executable are allowed on the line; the message is compared in full.
            WithConf(".missing=/nonexistent/folder/parser --fast", () =>
            {
                ExternalParserException ex = Assert.Throws<ExternalParserException>(() =>
                    SemanticParserCache.GetSemanticParser(new LanguageInfo(Language.External, ".missing")));

                Assert.Equal(
                    "The external parser couldn't be found. Please review the configured path.", ex.Message);
            });
        }

        [Fact]
        public void ParserThatNeverCreatesTheFlagFileTimesOut()
        {
            // The command sleeps and never touches the flag file, so the cache stops waiting and
            // throws; only part of the message is checked.
            WithConf(".silent=sh -c \"sleep 35\"", () =>
            {
                ExternalParserException ex = Assert.Throws<ExternalParserException>(() =>
                    SemanticParserCache.GetSemanticParser(new LanguageInfo(Language.External, ".silent")));

                Assert.Contains("didn't remove the .flag file", ex.Message);
            });
        }

        /// <summary>
        /// Runs test with a config folder holding just line, then restores the previous variable
        /// value, even when the test throws.
        /// </summary>
        static void WithConf(string line, Action test)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "externalparsers.conf"), line + "\n");

            // previous is null when the variable was unset, and setting null in the finally block
            // removes it again.
            string previous = Environment.GetEnvironmentVariable("PLASTIC_CONFIG_FOLDER");
            Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", folder);

            try
            {
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PLASTIC_CONFIG_FOLDER", previous);
                Directory.Delete(folder, true);
            }
        }
    }
}
