/*
 * Detects a method that moved from one C# file to another. The first test parses before and after
 * trees for each file into MoveContributors, grouped by language.
 * CalculateMultiFileDiffsByLanguage feeds CalculateRefactorGroups, and that result feeds
 * CalculateMultiFileDiffsForRefactorGroups, so the calls must run in that order. The combined diff
 * is then merged into one file's own diff, where the method turns from deleted into moved. The
 * second test checks that a cancelled token, or a language with only one contributor, yields no
 * multi-file diff.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.MultiFile;
using Codice.Tree;
using Codice.Utils;
using Xunit;

namespace PlasticGui.Tests
{
    public class MultiFileRefactorTests
    {
        /// <summary>
        /// Each test instance writes its parsed files under its own folder, named with a fresh
        /// GUID.
        /// </summary>
        readonly string mDir = Path.Combine(Path.GetTempPath(), "multifile-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Maps a declaration back to its item id by parsing FileIdentifier. Contributor passes
        /// each id's text, "1" or "2", so the parse returns the same id. A non-numeric identifier
        /// would make long.Parse throw.
        /// </summary>
        class ItemDescriptor : IDeclarationItemDescriptor
        {
            public long GetItemId(Declaration declaration)
            {
                return long.Parse(declaration.FileIdentifier);
            }
        }

        const string Cart = "namespace Shop\n{\n    class Cart\n    {\n{0}        void Add(int item) { }\n    }\n}\n";
        /// <summary>
        /// Cart takes the inserted method before Add, and Store takes it after Open. Count is the
        /// method that moves between them.
        /// </summary>
        const string Store = "namespace Shop\n{\n    class Store\n    {\n        void Open() { }\n{0}    }\n}\n";
        const string Count = "        int Count(int first, int second)\n        {\n            return first + second;\n        }\n";

        /// <summary>
        /// Writes the text to disk before parsing, because GetTree reads the file by name. The
        /// folder must already exist, which is why the test creates mDir first.
        /// </summary>
        TreeNode Parse(SemanticMergeSource source, string name, string text)
        {
            string path = Path.Combine(mDir, name);
            File.WriteAllText(path, text);
            return source.GetTree(new SemanticMergeFileInfo { FileName = path, Encoding = Encoding.UTF8 });
        }

        /// <summary>
        /// The before text is saved as "old-" plus the name and the after text under the name
        /// itself, so both trees can be parsed from separate files.
        /// </summary>
        MoveContributor Contributor(SemanticMergeSource source, long itemId, string name, string before, string after)
        {
            return new MoveContributor(itemId, itemId.ToString(), Path.Combine(mDir, name), Path.Combine(mDir, "old-" + name),
                Parse(source, "old-" + name, before), Parse(source, name, after));
        }

        [Fact]
        public void MethodMovedToAnotherFileMakesARefactorGroup()
        {
            Directory.CreateDirectory(mDir);
            SemanticMergeSource source = new SemanticMergeSource(ParserUtils.InitParser(Language.CSharp));
            // Cart loses Count and Store gains it. Item ids 1 and 2 are what the refactor group is
            // expected to list.
            MoveContributor cart = Contributor(source, 1, "cart.cs", Cart.Replace("{0}", Count), Cart.Replace("{0}", ""));
            MoveContributor store = Contributor(source, 2, "store.cs", Store.Replace("{0}", ""), Store.Replace("{0}", Count));
            Dictionary<Language, List<MoveContributor>> contributors = new Dictionary<Language, List<MoveContributor>> {
                { Language.CSharp, new List<MoveContributor> { cart, store } } };
            TextComparer.Settings settings = new TextComparer.Settings(4, false);

            List<SemanticDiffInfo> multiFileDiffs = new List<SemanticDiffInfo>();
            RefactorGroupDifferencesCalculator.CalculateMultiFileDiffsByLanguage(multiFileDiffs, contributors, settings, null);
            List<RefactorGroup> groups = new List<RefactorGroup>();
            RefactorGroupDifferencesCalculator.CalculateRefactorGroups(groups, multiFileDiffs, new ItemDescriptor(), null);

            // The move links both files, so the two contributors form one group with both ids.
            RefactorGroup group = Assert.Single(groups);
            Assert.Equal(new long[] { 1, 2 }, group.ItemIds);
            Assert.Equal(Language.CSharp, group.Language);

            Dictionary<RefactorGroup, SemanticDiffInfo> groupDiffs = new Dictionary<RefactorGroup, SemanticDiffInfo>();
            RefactorGroupDifferencesCalculator.CalculateMultiFileDiffsForRefactorGroups(
                groupDiffs, contributors, groups, settings, null);
            // The group diff is looked up by item 2, and MultiFileSemanticDiffInfoUpdater then
            // receives that id as the string "2".
            SemanticDiffInfo groupDiff = RefactorGroupDifferencesCalculator.GetRefactorGroupMultiFileDiffs(groups, groupDiffs, 2);
            DiffMoved moved = Assert.Single(MultiFileSemanticDiffInfoUpdater.GetMultiFileDifferences("2", groupDiff).DiffResult.Moved);
            Assert.Equal("Count", moved.Declaration.Identifier);
            Assert.True(moved.IsMultiFile());

            DiffTree cartDiff = new DiffTree(cart.SrcTree, cart.DstTree, settings, FormatterFactory.GetFormatter(Language.CSharp));
            cartDiff.Diff();
            // On its own, the cart diff sees Count as a deleted method, since the file alone
            // cannot tell where it went.
            SemanticDiffInfo cartInfo = new SemanticDiffInfo(cart.SrcTree, cart.DstTree, cartDiff.Differences, Language.CSharp);
            Assert.Single(cartInfo.DiffResult.Deleted);
            // Merging the group result into the cart diff replaces that deletion with a Move of
            // Count.
            MultiFileSemanticDiffInfoUpdater.UpdateWithMultiFileDifferences("1", cart.Path, cartInfo, groupDiff.DiffResult);
            Assert.Empty(cartInfo.DiffResult.Deleted);
            Assert.Equal("Count", Assert.Single(cartInfo.DiffResult.Moved).Declaration.Identifier);
        }

        [Fact]
        public void CancelledOrSingleFileLanguagesMakeNoMultiFileDiff()
        {
            List<SemanticDiffInfo> multiFileDiffs = new List<SemanticDiffInfo>();
            CancelToken cancelled = new CancelToken();
            // The token is cancelled before the call, so even a language with two contributors
            // produces nothing.
            cancelled.Cancel();
            Dictionary<Language, List<MoveContributor>> contributors = new Dictionary<Language, List<MoveContributor>> {
                { Language.CSharp, new List<MoveContributor> { null, null } },
                { Language.Java, new List<MoveContributor> { null } } };

            RefactorGroupDifferencesCalculator.CalculateMultiFileDiffsByLanguage(
                multiFileDiffs, contributors, new TextComparer.Settings(4, false), cancelled);
            Assert.Empty(multiFileDiffs);

            // With only Java left, and it has just one contributor, there is no second file for a
            // move to reach, so again no diff results.
            contributors.Remove(Language.CSharp);
            RefactorGroupDifferencesCalculator.CalculateMultiFileDiffsByLanguage(
                multiFileDiffs, contributors, new TextComparer.Settings(4, false), null);
            Assert.Empty(multiFileDiffs);
            // With no groups, looking up any item's group diff returns null.
            Assert.Null(RefactorGroupDifferencesCalculator.GetRefactorGroupMultiFileDiffs(
                new List<RefactorGroup>(), new Dictionary<RefactorGroup, SemanticDiffInfo>(), 1));
        }
    }
}
