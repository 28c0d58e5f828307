/*
 * Loads line-by-line annotations for one revision of a file. It builds a revision spec from the
 * mount's repository and the revision id, then runs the annotate command. The comparison method
 * and encoding are read from the GUI client configuration on every call.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Client.Gui;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using PlasticGui.Diff.Annotate;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class ContentAnnotateLoader : IAnnotateLoader<AnnotatedLine>
    {
        public List<AnnotatedLine> LoadAnnotations(
            WorkspaceInfo wkInfo,
            MountPoint mount,
            RevisionInfo revInfo,
            string extension,
            string localPath)
        {
            return mAnnotateCmd.AnnotateWithExtendedInfo(
                wkInfo,
                GetRevisionSpec(mount.RepSpec, revInfo.Id),
                extension,
                localPath,
                false,
                GuiClientConfig.Get().Configuration.ComparisonMethod,
                GuiClientConfig.Get().Configuration.Encoding,
                null);
        }

        string GetRevisionSpec(RepositorySpec repSpec, long revisionId)
        {
            // For revision id 42 in repository "code" on server "srv:8087" this yields
            // "rev:revid:42@rep:code@srv:8087".
            return string.Format("rev:revid:{0}@rep:{1}@{2}",
                revisionId,
                repSpec.Name,
                repSpec.Server);
        }

        /// <summary>
        /// Each loader creates one command instance and reuses it for every LoadAnnotations call.
        /// </summary>
        AnnotateCmdImpl mAnnotateCmd = new AnnotateCmdImpl(null);
    }
}
