/*
 * Tests the merge engine without the GUI. The nested Merge class writes base, source and
 * destination files, builds a SemanticMergeSource with the C# parser, and runs MergeResolver.
 * WriteResult builds the result tree from the operations and the modified-modified list, saves it,
 * and reads it back. The tests cover a move merged with an edit, each conflict kind, line-level
 * text merge inside a method, the one-call AutomaticSemanticMerge entry point, and the
 * ConflictsResolver actions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Codice.CM.SemanticMerge;
using Codice.Tree;
using Xunit;

using static PlasticGui.Tests.SemanticEngineTests;

namespace PlasticGui.Tests
{
    public class SemanticMergeTests
    {
        /// <summary>
        /// Count returns 2. Paired with a source that returns 3, this gives a conflict on the same
        /// line.
        /// </summary>
        static readonly string Edited = Replace(Base, "return 1;", "return 2;");

        /// <summary>
        /// Each instance owns a fresh GUID-named folder, and its base contributor is always the
        /// shared Base text.
        /// </summary>
        class Merge
        {
            internal SemanticMergeSource Source;
            internal SemanticMergeResult Result;
            internal string Dir;

            internal Merge(string src, string dst, bool mergeDeclarations)
            {
                Dir = Path.Combine(Path.GetTempPath(), "semmerge-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Dir);

                SemanticMergeSource.ItemContributors contributors = new SemanticMergeSource.ItemContributors
                {
                    Base = File("base.cs", Base),
                    Src = File("src.cs", src),
                    Dst = File("dst.cs", dst)
                };

                Source = new SemanticMergeSource(
                    new List<SemanticMergeSource.ItemContributors> { contributors },
                    new RoslynSyntaxTreeBuilderCS());
                // mergeDeclarations is passed straight to MergeResolver. When it is true, edits on
                // different lines of the same method are expected to be merged as text and
                // reported as a solved conflict.
                Result = new MergeResolver(Source, mergeDeclarations, Settings, null,
                    new Automatic3WayMergeExecutor()).CalculateMerge();
            }

            internal string WriteResult()
            {
                string resultFile = Path.Combine(Dir, "result.cs");
                // The result is written under Dir with UTF-8 encoding, then read back so tests can
                // check the merged text.
                ResultTreeBuilder builder = new ResultTreeBuilder(
                    Source, resultFile, Encoding.UTF8, Settings, null);
                builder.BuildResultTree(Result.OperationsToApply, Result.ModifiedModified, Language.CSharp);
                builder.SaveResult();
                return System.IO.File.ReadAllText(resultFile);
            }

            /// <summary>
            /// This method is named File, so it hides System.IO.File inside Merge; that is why the
            /// file calls here are written out in full.
            /// </summary>
            SemanticMergeFileInfo File(string name, string text)
            {
                string path = Path.Combine(Dir, name);
                System.IO.File.WriteAllText(path, text);
                return new SemanticMergeFileInfo { FileName = path };
            }

            /// <summary>
            /// Static and shared by every Merge instance, with format changes included.
            /// </summary>
            static readonly TextComparer.Settings Settings = new TextComparer.Settings(4, true);
        }

        [Fact]
        public void MethodMovedOnOneSideAndEditedOnTheOtherMergesCleanly()
        {
            // Count is cut from the top of Cart and placed after Remove without edits, while the
            // destination changes its body.
            string moved = Replace(Replace(Base, "        int Count() { return 1; }\n\n", ""),
                "        void Remove(int item) { }\n",
                "        void Remove(int item) { }\n\n        int Count() { return 1; }\n");

            Merge merge = new Merge(moved, Edited, false);

            Assert.False(merge.Result.HasConflicts());
            string result = merge.WriteResult();
            Assert.Contains("int Count() { return 2; }", result);
            // The result must keep the edited body at the moved position, after Remove.
            Assert.True(result.IndexOf("void Remove") < result.IndexOf("int Count"));
        }

        [Fact]
        public void SameMethodChangedDifferentlyIsAModifiedModifiedConflict()
        {
            // Both sides change the same line of Count. Even with mergeDeclarations true, this is
            // left as an unsolved ModifiedModifiedConflict.
            Merge merge = new Merge(Replace(Base, "return 1;", "return 3;"), Edited, true);

            Conflict conflict = Assert.Single(merge.Result.GetUnsolvedConflicts());
            Assert.IsType<ModifiedModifiedConflict>(conflict);
            Assert.Equal("Count", conflict.SrcDiff.Declaration.Identifier);
        }

        [Fact]
        public void ChangesToDifferentLinesOfAMethodAreMergedByTheTextMerge()
        {
            // The source inserts Log() before the Console call and the destination adds Done()
            // after it, so the two edits touch different lines of Add.
            string src = Replace(Base, "        {\n            Console", "        {\n            Log();\n            Console");
            string dst = Replace(Base, "(item);\n", "(item);\n            Done();\n");

            Merge merge = new Merge(src, dst, true);

            Assert.False(merge.Result.HasUnsolvedConflicts());
            // The conflict on Add is expected among the solved conflicts, with both insertions in
            // the written result.
            Assert.True(Assert.Single(merge.Result.GetSolvedConflicts()).IsResolved());
            Assert.Contains("Log();\n            Console.WriteLine(item);\n            Done();", merge.WriteResult());
        }

        [Fact]
        public void EvilTwinsDeleteChangeAndDivergentMovesAreFound()
        {
            // Both sides add a Clear method with different bodies, which makes an evil twin.
            string twinSrc = Replace(Base, "    }\n}", "        void Clear() { A(); }\n    }\n}");
            string twinDst = Replace(Base, "    }\n}", "        void Clear() { B(); }\n    }\n}");
            Assert.IsType<EvilTwinConflict>(Assert.Single(new Merge(twinSrc, twinDst, false).Result.Conflicts));

            string deleted = Replace(Base, "        void Remove(int item) { }\n", "");
            string changed = Replace(Base, "void Remove(int item) { }", "void Remove(int item) { Go(); }");
            // One side deletes Remove while the other edits it.
            Assert.IsType<ChangeDeleteConflict>(Assert.Single(new Merge(deleted, changed, false).Result.Conflicts));

            // Each side renames Add differently, which makes a divergent move.
            Assert.IsType<DivergentMoveConflict>(Assert.Single(new Merge(
                Replace(Base, "void Add(int item)", "void Append(int item)"),
                Replace(Base, "void Add(int item)", "void Insert(int item)"), false).Result.Conflicts));
        }

        [Fact]
        public void OneCallMergeWritesTheResultOnlyWhenEverythingIsSolved()
        {
            // Used only to create the folder and write base.cs; the source and destination files
            // are overwritten below.
            Merge files = new Merge(Base, Base, false);
            string baseFile = Path.Combine(files.Dir, "base.cs");
            string srcFile = Path.Combine(files.Dir, "src.cs");
            string dstFile = Path.Combine(files.Dir, "dst.cs");
            string result = Path.Combine(files.Dir, "result.cs");
            TextComparer.Settings settings = new TextComparer.Settings(4, true);

            File.WriteAllText(srcFile, Replace(Base, "return 1;", "return 3;"));
            File.WriteAllText(dstFile, Edited);
            // An unsolved same-line conflict makes Merge return false, and no result file is
            // written.
            Assert.False(AutomaticSemanticMerge.Merge(baseFile, srcFile, dstFile, result,
                Language.CSharp, Codice.CM.Client.Differences.ComparisonMethodTypes.RecognizeAll, settings));
            Assert.False(File.Exists(result));

            // an unfinished file is merged as text
            string broken = "class A\n{\n    void M() { int x = 1; }\n    void N() {\n";
            File.WriteAllText(baseFile, broken);
            File.WriteAllText(srcFile, broken.Replace("int x = 1;", "int x = 2;"));
            File.WriteAllText(dstFile, broken + "    // end\n");
            Assert.True(AutomaticSemanticMerge.Merge(baseFile, srcFile, dstFile, result,
                Language.CSharp, Codice.CM.Client.Differences.ComparisonMethodTypes.RecognizeAll, settings));
            Assert.Equal(broken.Replace("int x = 1;", "int x = 2;") + "    // end\n", File.ReadAllText(result));
        }

        [Fact]
        public void ConflictsResolverAppliesTheChosenAction()
        {
            ConflictsResolver resolver = new ConflictsResolver();

            Conflict modified = new Merge(Replace(Base, "return 1;", "return 3;"), Edited, false).Result.Conflicts[0];
            // KeepSource is expected to throw exactly System.Exception for a modified-modified
            // conflict. The Merge action then takes the supplied declaration text, and that text
            // becomes the operation to apply.
            Assert.Throws<Exception>(() => resolver.Resolve(modified, ResolveConflictAction.KeepSource, null));
            resolver.Resolve(modified, ResolveConflictAction.Merge,
                "        int Count() { return 5; }\n");
            Assert.True(modified.IsResolved());
            Assert.Contains("return 5;", modified.GetOperationToApply().Declaration.Text);

            string twinSrc = Replace(Base, "    }\n}", "        void Clear() { A(); }\n    }\n}");
            string twinDst = Replace(Base, "    }\n}", "        void Clear() { B(); }\n    }\n}");
            Conflict twin = new Merge(twinSrc, twinDst, false).Result.Conflicts[0];
            // For an evil twin, Rename takes the new name as its argument and renames the
            // declaration in the operation to apply.
            resolver.Resolve(twin, ResolveConflictAction.Rename, "ClearAll");
            Assert.Contains("void ClearAll()", twin.GetOperationToApply().Declaration.Text);

            Conflict divergent = new Merge(
                Replace(Base, "void Add(int item)", "void Append(int item)"),
                Replace(Base, "void Add(int item)", "void Insert(int item)"), false).Result.Conflicts[0];
            // KeepDestination marks the divergent move resolved, yet leaves no operation to apply.
            resolver.Resolve(divergent, ResolveConflictAction.KeepDestination, null);
            Assert.True(divergent.IsResolved());
            Assert.False(divergent.HasOperationToApply());
        }
    }
}
