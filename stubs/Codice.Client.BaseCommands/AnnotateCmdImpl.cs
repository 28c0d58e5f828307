// Stand-in for AnnotateCmdImpl of the client core (Codice.Client.BaseCommands): annotates each line of a revision
// with the revision that last changed it, following the revision's parents in the in-process repository server and
// diffing their texts line by line with DiffPlex; lines changed in the local file belong to a checked-out revision.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Server;
using DiffPlex;
using DiffPlex.Chunkers;
using DiffPlex.Model;

namespace Codice.Client.BaseCommands
{
    public class AnnotateCmdImpl
    {
        public AnnotateCmdImpl(object notifier)
        {
        }

        public List<AnnotatedLine> AnnotateWithExtendedInfo(
            WorkspaceInfo wkInfo, string revSpec, string extension, string localPath, bool bIsServerSpec,
            string comparisonMethod, string encoding, object options)
        {
            BaseRevSpec spec = new SpecGenerator().GenRevSpec(bIsServerSpec, revSpec, null);
            RevisionInfo revInfo = (RevisionInfo)new SpecResolver().GetObjectInfoFromSpec(spec);
            return Annotate(spec.repSpec, revInfo, localPath);
        }

        public static List<AnnotatedLine> Annotate(RepositorySpec repSpec, RevisionInfo revInfo, string localPath)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);

            List<RevisionInfo> revisions = new List<RevisionInfo>();
            for (RevisionInfo rev = revInfo; rev != null;
                rev = rev.ParentId == -1 ? null : repository.GetRevision(rev.ParentId))
                revisions.Insert(0, rev);

            List<AnnotatedLine> result = new List<AnnotatedLine>();
            string text = string.Empty;
            foreach (RevisionInfo rev in revisions)
            {
                string newText = Encoding.UTF8.GetString(repository.GetContent(rev.Id) ?? new byte[0]);
                result = Annotate(result, text, newText, rev, repository);
                text = newText;
            }

            if (localPath == null)
                return result;

            RevisionInfo local = RevisionInfoCloner.CloneRevision(revInfo);
            local.CheckedOut = true;
            local.LocalTimeStamp = File.GetLastWriteTime(localPath);
            return Annotate(result, text, File.ReadAllText(localPath), local, repository);
        }

        static List<AnnotatedLine> Annotate(
            List<AnnotatedLine> previous, string oldText, string newText, RevisionInfo rev, RepositoryData repository)
        {
            DiffResult diff = Differ.Instance.CreateDiffs(
                oldText, newText, false, false, LineEndingsPreservingChunker.Instance);

            List<AnnotatedLine> result = new List<AnnotatedLine>();
            int oldIndex = 0;
            int newIndex = 0;
            foreach (DiffBlock block in diff.DiffBlocks)
            {
                for (; newIndex < block.InsertStartB; newIndex++, oldIndex++)
                    result.Add(previous[oldIndex]);

                for (int i = 0; i < block.InsertCountB; i++, newIndex++)
                    result.Add(NewLine(diff.PiecesNew[newIndex], rev, repository));

                oldIndex += block.DeleteCountA;
            }

            for (; newIndex < diff.PiecesNew.Count; newIndex++, oldIndex++)
                result.Add(previous[oldIndex]);

            return result;
        }

        static AnnotatedLine NewLine(string content, RevisionInfo rev, RepositoryData repository)
        {
            AnnotatedLine result = new AnnotatedLine();
            result.AnnotateInfo = new AnnotateInfo();
            result.AnnotateInfo.Content = content;
            result.AnnotateInfo.Rev = rev;
            result.Branch = "br:" + repository.GetBranch(rev.BranchId).Name;
            result.Author = RepositoryServer.Get().GetUserName(rev.Owner);
            return result;
        }
    }
}
