/*
 * Opens the right diff window for the command-line arguments by taking the first matching case
 * among branch, changeset, label, shelveset, two changesets and two labels. It turns the arguments
 * or the diff link into object specs and builds launch parameters through
 * LaunchDiffParameters.Build with the two resolvers. It then hands those parameters to the
 * caller's ILauncher. Named arguments and diff links feed the same paths, and named arguments win
 * inside the spec getters. If no case matches, nothing is launched.
 */
using Codice.Client.Common;

namespace PlasticGui.Diff
{
    public static class LaunchDiffWindow
    {
        /// <summary>
        /// One SpecResolver serves as both the repository resolver and the object spec resolver.
        /// </summary>
        public static void FromArgs(PlasticArguments args, ILauncher launcher)
        {
            SpecResolver resolver = new SpecResolver();

            FromArgs(args, launcher, resolver, resolver);
        }

        public static void FromArgs(
            PlasticArguments args,
            ILauncher launcher,
            IRepositorySpecResolver repSpecResolver,
            IObjectSpecResolver objSpecResolver)
        {
            // The order of the checks settles mixed input: branch arguments win over changeset
            // ones. The single changeset and label link tests exclude "..", so pair links reach
            // the later cases.
            if (!string.IsNullOrEmpty(args.ShowBranch) ||
                !string.IsNullOrEmpty(args.DiffBranch) ||
                IsDiffPlasticLink.ForBranch(args.DiffPlasticLink))
            {
                LaunchBranchDiff(GetBranchSpec(args),
                    launcher, repSpecResolver, objSpecResolver);
            }
            else if (!string.IsNullOrEmpty(args.ShowChangeset) ||
                !string.IsNullOrEmpty(args.DiffChangeset) ||
                IsDiffPlasticLink.ForChangeset(args.DiffPlasticLink))
            {
                LaunchChangesetDiff(GetChangesetSpec(args),
                    launcher, repSpecResolver, objSpecResolver);
            }
            else if (IsDiffPlasticLink.ForLabel(args.DiffPlasticLink))
            {
                LaunchLabelDiff(
                    GetDiffPlasticLinkSpec.GetSpec(GetDiffPlasticLinkSpec.LinkType.Label, args.DiffPlasticLink),
                    launcher, repSpecResolver, objSpecResolver);
            }
            else if (IsDiffPlasticLink.ForShelveset(args.DiffPlasticLink))
            {
                LaunchShelvesetDiff(
                    GetDiffPlasticLinkSpec.GetSpec(GetDiffPlasticLinkSpec.LinkType.Shelveset, args.DiffPlasticLink),
                    launcher, repSpecResolver, objSpecResolver);
            }
            else if ((!string.IsNullOrEmpty(args.DiffChangesetSrc) &&
                !string.IsNullOrEmpty(args.DiffChangesetDst)) ||
                IsDiffPlasticLink.ForTwoChangesets(args.DiffPlasticLink))
            {
                string[] changesetSpecs = GetTwoChangesetSpecs(args);
                LaunchTwoChangesetDiff(
                    changesetSpecs[0], changesetSpecs[1],
                    launcher, repSpecResolver, objSpecResolver);
            }
            else if (IsDiffPlasticLink.ForTwoLabels(args.DiffPlasticLink))
            {
                string[] labelSpecs =
                    GetDiffPlasticLinkSpec.GetTwoSpecs(
                        GetDiffPlasticLinkSpec.LinkType.Label, args.DiffPlasticLink);

                LaunchTwoLabelDiff(
                    labelSpecs[0], labelSpecs[1],
                    launcher, repSpecResolver, objSpecResolver);
            }
        }

        static void LaunchBranchDiff(
            string fullBrSpec,
            ILauncher launcher,
            IRepositorySpecResolver repSpecResolver,
            IObjectSpecResolver objSpecResolver)
        {
            LaunchDiffParameters.BranchDiff brParams =
                LaunchDiffParameters.Build.ForBranchSpec(fullBrSpec, repSpecResolver, objSpecResolver);

            launcher.LaunchBranchDiff(brParams);
        }

        static void LaunchChangesetDiff(
            string fullCsSpec,
            ILauncher launcher,
            IRepositorySpecResolver repSpecResolver,
            IObjectSpecResolver objSpecResolver)
        {
            LaunchDiffParameters.ChangesetDiff csParams =
                LaunchDiffParameters.Build.ForChangesetSpec(fullCsSpec, repSpecResolver, objSpecResolver);

            launcher.LaunchChangesetDiff(csParams);
        }

        /// <summary>
        /// Labels open as a changeset diff built from the label spec and go through the launcher's
        /// changeset entry point.
        /// </summary>
        static void LaunchLabelDiff(
            string fullLbSpec,
            ILauncher launcher,
            IRepositorySpecResolver repSpecResolver,
            IObjectSpecResolver objSpecResolver)
        {
            LaunchDiffParameters.ChangesetDiff csParams =
                LaunchDiffParameters.Build.CsDiffFromLabelSpec(fullLbSpec, repSpecResolver, objSpecResolver);

            launcher.LaunchChangesetDiff(csParams);
        }

        /// <summary>
        /// Shelvesets also use ChangesetDiff parameters but go through LaunchShelvesetDiff.
        /// </summary>
        static void LaunchShelvesetDiff(
            string fullShSpec,
            ILauncher launcher,
            IRepositorySpecResolver repSpecResolver,
            IObjectSpecResolver objSpecResolver)
        {
            LaunchDiffParameters.ChangesetDiff csParams =
                LaunchDiffParameters.Build.CsDiffFromShelveSpec(fullShSpec, repSpecResolver, objSpecResolver);

            launcher.LaunchShelvesetDiff(csParams);
        }

        static void LaunchTwoChangesetDiff(
            string sourceFullSpec,
            string dstFullSpec,
            ILauncher launcher,
            IRepositorySpecResolver repSpecResolver,
            IObjectSpecResolver objSpecResolver)
        {
            // ForTwoChangesetsSpecs and ForTwoLabelSpecs take the object resolver before the
            // repository resolver, the reverse of the single-spec builders.
            LaunchDiffParameters.TwoChangesetsDiff csParams =
                LaunchDiffParameters.Build.ForTwoChangesetsSpecs(
                    sourceFullSpec, dstFullSpec, objSpecResolver, repSpecResolver);

            launcher.LaunchTwoChangesetDiff(csParams);
        }

        static void LaunchTwoLabelDiff(
            string sourceFullSpec,
            string dstFullSpec,
            ILauncher launcher,
            IRepositorySpecResolver repSpecResolver,
            IObjectSpecResolver objSpecResolver)
        {
            LaunchDiffParameters.TwoLabelsDiff lbParams =
                LaunchDiffParameters.Build.ForTwoLabelSpecs(
                    sourceFullSpec, dstFullSpec, objSpecResolver, repSpecResolver);

            launcher.LaunchTwoLabelsDiff(lbParams);
        }

        /// <summary>
        /// Precedence is ShowBranch, then DiffBranch, then the branch diff link.
        /// </summary>
        static string GetBranchSpec(PlasticArguments args)
        {
            string spec = args.ShowBranch;
            if (!string.IsNullOrEmpty(spec))
                return spec;

            spec = args.DiffBranch;
            if (!string.IsNullOrEmpty(spec))
                return spec;

            return GetDiffPlasticLinkSpec.GetSpec(GetDiffPlasticLinkSpec.LinkType.Branch, args.DiffPlasticLink);
        }

        /// <summary>
        /// Precedence is ShowChangeset, then DiffChangeset, then the changeset diff link.
        /// </summary>
        static string GetChangesetSpec(PlasticArguments args)
        {
            string spec = args.ShowChangeset;
            if (!string.IsNullOrEmpty(spec))
                return spec;

            spec = args.DiffChangeset;
            if (!string.IsNullOrEmpty(spec))
                return spec;

            return GetDiffPlasticLinkSpec.GetSpec(GetDiffPlasticLinkSpec.LinkType.Changeset, args.DiffPlasticLink);
        }

        /// <summary>
        /// Returns the two arguments only when both are set; otherwise both specs come from the
        /// link and a lone argument is dropped.
        /// </summary>
        static string[] GetTwoChangesetSpecs(PlasticArguments args)
        {
            string[] specs = new string[] { args.DiffChangesetSrc, args.DiffChangesetDst };

            if (!string.IsNullOrEmpty(specs[0])
                && !string.IsNullOrEmpty(specs[1]))
                return specs;

            specs =
                GetDiffPlasticLinkSpec.GetTwoSpecs(
                    GetDiffPlasticLinkSpec.LinkType.Changeset, args.DiffPlasticLink);

            return specs;
        }

        /// <summary>
        /// Implemented by the caller to open each kind of window; label diffs reuse
        /// LaunchChangesetDiff.
        /// </summary>
        public interface ILauncher
        {
            void LaunchBranchDiff(LaunchDiffParameters.BranchDiff brParams);
            void LaunchChangesetDiff(LaunchDiffParameters.ChangesetDiff csParams);
            void LaunchShelvesetDiff(LaunchDiffParameters.ChangesetDiff csParams);
            void LaunchTwoChangesetDiff(LaunchDiffParameters.TwoChangesetsDiff csParams);
            void LaunchTwoLabelsDiff(LaunchDiffParameters.TwoLabelsDiff lbParams);
        }
    }
}
