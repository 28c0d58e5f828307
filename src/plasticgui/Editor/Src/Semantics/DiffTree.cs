/*
 * Runs a semantic diff between a source and a destination declaration tree and keeps the outcome
 * in a DiffResult. Diff uses id-based matching when both roots share a declaration id and
 * text-based matching otherwise. Each run fills one shared DifferenceNodesCache through the node
 * diff and the out-of-scope move search, plus the same-name search for text runs, and then saves
 * the cache into the result. Manual matches and unmatches are stored in ManualMatches, and each
 * one clears the result and the cache and reruns the text-based pass. The root itself is then
 * recorded as modified when it differs.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class DiffTree
    {
        public TreeNode DstTree { get { return mDstTree; } }

        public TreeNode SrcTree { get { return mSrcTree; } }

        public DiffResult Differences { get { return mDifferences; } }

        public ManualMatches ManualMatches { get { return mManualMatches; } }

        /// <summary>
        /// Callers that pass no ManualMatches get one built over the destination tree.
        /// </summary>
        public DiffTree(TreeNode srcTree, TreeNode dstTree,
            TextComparer.Settings textSettings, IFormatter formatter) :
            this(srcTree, dstTree, textSettings, formatter,  new ManualMatches(dstTree))
        {
        }

        public DiffTree(
            TreeNode srcTree, TreeNode dstTree,
            TextComparer.Settings textSettings, IFormatter formatter,
            ManualMatches manualMatches)
        {
            mSrcTree = srcTree;
            mDstTree = dstTree;
            mTextSettings = textSettings;
            mFormatter = formatter;
            mManualMatches = manualMatches;
        }

        public void Diff()
        {
            RunDiff();

            AddFileDeclarationModified();
        }

        public void ManualMatch(Declaration srcDeclaration, Declaration dstDeclaration, long dstParentNodeId)
        {
            mManualMatches.AddManualMatchedNode(srcDeclaration, dstDeclaration, dstParentNodeId);
            
            // Clearing comes first because both the cache and the result only append; without it
            // the old differences would remain next to the new ones.
            CleanDifferences();

            // Always reruns the text-based pass, whichever pass the first Diff used.
            RunDiffTextComparation();

            AddFileDeclarationModified();
        }

        public void ManualUnmatch(Declaration srcDeclaration, Declaration dstDeclaration, long dstParentNodeId)
        {
            mManualMatches.AddManualUnmatchedNode(srcDeclaration, dstDeclaration, dstParentNodeId);

            CleanDifferences();

            RunDiffTextComparation();

            AddFileDeclarationModified();
        }

        void RunDiff()
        {
            if (mDstTree.Declaration.Id == mSrcTree.Declaration.Id)
            {
                RunDiffIdComparation();
                return;
            }

            // Copying the source root id onto the destination makes both roots share one id, so a
            // later Diff on the same trees takes the id-based branch.
            mDstTree.Declaration.Id = mSrcTree.Declaration.Id;

            RunDiffTextComparation();
        }

        void RunDiffIdComparation()
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.DiffTree_IdDiffNodes);

            IdDiffNode idDiffNode = new IdDiffNode();

            idDiffNode.Diff(mSrcTree, mDstTree, mTextSettings, mFormatter, mDifferencesCache);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.DiffTree_IdDiffNodes);

            FindMovesOutOfScope(idDiffNode);

            // Saving must come last, because the searchers above still edit the cache, and Save
            // empties the cache's added map as it writes it out.
            mDifferencesCache.Save(mDifferences);
        }

        void RunDiffTextComparation()
        {
            DeclarationModificationMeasurer declarationModificationMeasurer =
                GetDeclarationModificationMeasurer();

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.DiffTree_TextDiffNodes);

            TextDiffNode textDiffNode = new TextDiffNode(mManualMatches, declarationModificationMeasurer);

            textDiffNode.Diff(mSrcTree, mDstTree, mTextSettings, mFormatter, mDifferencesCache);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.DiffTree_TextDiffNodes);

            FindMovesOutOfScope(textDiffNode);

            // This runs after the out-of-scope search, so it sees the cache as that search left
            // it.
            FindBestSameNameNodes(declarationModificationMeasurer);

            mDifferencesCache.Save(mDifferences);
        }

        void FindMovesOutOfScope(DiffNode diffNode)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.DiffTree_FindMovesOutOfScope);

            MoveOutOfScopeSearcher moveOutOfScopeSearcher
                = new MoveOutOfScopeSearcher(diffNode, mDifferencesCache, mManualMatches);

            moveOutOfScopeSearcher.FindMovesOutOfScope(mTextSettings, mFormatter);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.DiffTree_FindMovesOutOfScope);
        }

        void FindBestSameNameNodes(DeclarationModificationMeasurer declarationModificationMeasurer)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.DiffTree_FindBestSameNameNodes);

            BestSameNameSearcher bestSameNameSearcher = new BestSameNameSearcher(
                mManualMatches, mDifferencesCache, declarationModificationMeasurer);

            bestSameNameSearcher.FindBestSameName(mTextSettings, mFormatter);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.DiffTree_FindBestSameNameNodes);
        }

        void AddFileDeclarationModified()
        {
            if (!TreeNodeComparer.Modifies(mSrcTree, mDstTree, mTextSettings, mFormatter))
                return;

            // The root is recorded as changed with its own id as parent id and position 0.
            mDifferences.AddModified(
                mDstTree.Declaration,
                mDstTree.Declaration.Id,
                0,
                mSrcTree.Declaration);
        }

        DeclarationModificationMeasurer GetDeclarationModificationMeasurer()
        {
            // A root that is not a FileDeclaration falls back to the text-based measurer, as does
            // any language other than C# and VB.
            FileDeclaration fileDeclaration = mSrcTree.Declaration as FileDeclaration;

            if (fileDeclaration == null)
                return new TextDeclarationModificationMeasurer();

            switch (fileDeclaration.FileLanguage)
            {
                case Language.CSharp:
                case Language.VB:
                    return new WeightDeclarationModificationMeasurer();
                default:
                    return new TextDeclarationModificationMeasurer();
            }
        }

        void CleanDifferences()
        {
            mDifferences.CleanDifferences();
            mDifferencesCache.Clear();
        }

        readonly TreeNode mSrcTree;
        readonly TreeNode mDstTree;

        readonly TextComparer.Settings mTextSettings;
        readonly IFormatter mFormatter;
        readonly ManualMatches mManualMatches;

        DiffResult mDifferences = new DiffResult();
        DifferenceNodesCache mDifferencesCache = new DifferenceNodesCache();
    }
}
