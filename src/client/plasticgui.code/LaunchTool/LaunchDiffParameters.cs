/*
 * Builds the inputs for diff windows from text specs of a branch, a label, a shelve or changesets.
 * Each builder parses the spec with SpecGenerator, casts it to the expected spec kind, then asks
 * the two resolvers for the object info and the repository info. A spec that fails to parse, or
 * parses to another kind, ends as CmException "INCORRECT_SPEC"; an object the resolver cannot find
 * ends as "DOES_NOT_EXIST" carrying the spec text. Label and shelve specs are diffed as the
 * changeset they stand for, and the two-object builders reuse the single-object ones.
 */
using System;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.LogWrapper;

namespace PlasticGui
{
    public class LaunchDiffParameters
    {
        public class BranchDiff
        {
            public BranchInfo BranchInfo;
            public RepositoryInfo RepInfo;
        }

        public class ChangesetDiff
        {
            public ChangesetInfo ChangesetInfo;
            public RepositoryInfo RepInfo;
        }

        /// <summary>
        /// Only one RepInfo is kept for the pair; the builder fills it from the destination side.
        /// </summary>
        public class TwoChangesetsDiff
        {
            public ChangesetInfo SourceChangesetInfo;
            public ChangesetInfo DestinationChangesetInfo;
            public RepositoryInfo RepInfo;
        }

        public class TwoLabelsDiff
        {
            public MarkerInfo SourceLabelInfo;
            public MarkerInfo DestinationLabelInfo;
            public RepositoryInfo RepInfo;
        }

        public class Build
        {
            public static BranchDiff ForBranchSpec(
                string fullBrSpec,
                IRepositorySpecResolver repSpecResolver,
                IObjectSpecResolver objSpecResolver)
            {
                SpecGenerator specGenerator = new SpecGenerator();
                BranchSpec branchSpec = null;

                try
                {
                    // The "as" cast yields null when the text parses to another kind of spec, so
                    // that case joins the parse failures caught below.
                    branchSpec = specGenerator.GetObjectSpec(fullBrSpec,
                        CmConnection.Get().UnityOrgResolver) as BranchSpec;
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat("Cannot resolve branch spec {0}: {1}", fullBrSpec, ex.Message);
                    mLog.DebugFormat(ex.StackTrace);
                }

                if (branchSpec == null)
                    throw new CmException("INCORRECT_SPEC");

                RepositoryInfo repInfo = repSpecResolver.GetRepInfo(branchSpec.repSpec);

                BranchInfo branchInfo =
                    objSpecResolver.GetObjectInfoFromSpec(branchSpec) as BranchInfo;

                // Both lookups must succeed, so a branch missing from the repository and a
                // repository that cannot be resolved give the same error.
                if (branchInfo == null || repInfo == null)
                    throw new CmException("DOES_NOT_EXIST", new[]{fullBrSpec});

                return new BranchDiff()
                {
                    BranchInfo = branchInfo,
                    RepInfo = repInfo
                };
            }

            /// <summary>
            /// Resolves the label, then builds a changeset spec from the label's changeset number
            /// in the label's repository. For a label on changeset 120, changeset 120 of that
            /// repository is what gets diffed.
            /// </summary>
            public static ChangesetDiff CsDiffFromLabelSpec(
                string fullLabelSpec,
                IRepositorySpecResolver repSpecResolver,
                IObjectSpecResolver objSpecResolver)
            {
                SpecGenerator specGenerator = new SpecGenerator();
                MarkerSpec labelSpec = null;

                try
                {
                    labelSpec = specGenerator.GetObjectSpec(fullLabelSpec,
                        CmConnection.Get().UnityOrgResolver) as MarkerSpec;
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat("Cannot resolve label spec {0}: {1}", fullLabelSpec, ex.Message);
                    mLog.DebugFormat(ex.StackTrace);
                }

                if (labelSpec == null)
                    throw new CmException("INCORRECT_SPEC");

                MarkerInfo labelInfo =
                    objSpecResolver.GetObjectInfoFromSpec(labelSpec) as MarkerInfo;

                if (labelInfo == null)
                    throw new CmException("DOES_NOT_EXIST", new[]{fullLabelSpec});

                ChangesetSpec changesetSpec = new ChangesetSpec();
                changesetSpec.csNumber = labelInfo.Changeset;
                changesetSpec.repSpec = labelSpec.repSpec;

                ChangesetInfo changesetInfo =
                    objSpecResolver.GetObjectInfoFromSpec(changesetSpec) as ChangesetInfo;

                RepositoryInfo repInfo = repSpecResolver.GetRepInfo(changesetSpec.repSpec);

                return new ChangesetDiff()
                {
                    ChangesetInfo = changesetInfo,
                    RepInfo = repInfo
                };
            }

            /// <summary>
            /// Parse errors are logged and become "INCORRECT_SPEC", as in the other builders.
            /// </summary>
            public static ChangesetDiff CsDiffFromShelveSpec(
                string fullShelveSpec,
                IRepositorySpecResolver repSpecResolver,
                IObjectSpecResolver objSpecResolver)
            {
                SpecGenerator specGenerator = new SpecGenerator();

                ShelveSpec shelveSpec = null;

                try
                {
                    shelveSpec = specGenerator.GenShelveSpec(
                        false,
                        fullShelveSpec,
                        CmConnection.Get().UnityOrgResolver);
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat("Cannot resolve label spec {0}: {1}", fullShelveSpec, ex.Message);
                    mLog.DebugFormat(ex.StackTrace);
                }

                if (shelveSpec == null)
                    throw new CmException("INCORRECT_SPEC");

                ChangesetSpec changesetSpec = new ChangesetSpec();
                // A shelve is looked up as a changeset with the negated number: shelve 15 becomes
                // changeset spec -15 in the same repository.
                changesetSpec.csNumber = -shelveSpec.shNumber;
                changesetSpec.repSpec = shelveSpec.repSpec;        

                ChangesetInfo changesetInfo =
                    objSpecResolver.GetObjectInfoFromSpec(changesetSpec) as ChangesetInfo;

                RepositoryInfo repInfo = repSpecResolver.GetRepInfo(changesetSpec.repSpec);

                return new ChangesetDiff()
                {
                    ChangesetInfo = changesetInfo,
                    RepInfo = repInfo
                };
            }

            /// <summary>
            /// Both specs go through ForChangesetSpec, so each must parse and exist or that call
            /// throws. The resolvers come in the opposite order to the single-spec builders, and
            /// RepInfo is taken from the destination changeset.
            /// </summary>
            public static TwoChangesetsDiff ForTwoChangesetsSpecs(
                string srcFullCsSpec,
                string dstFullCsSpec,
                IObjectSpecResolver objSpecResolver,
                IRepositorySpecResolver repSpecResolver)
            {
                ChangesetDiff src = ForChangesetSpec(srcFullCsSpec, repSpecResolver, objSpecResolver);
                ChangesetDiff dst = ForChangesetSpec(dstFullCsSpec, repSpecResolver, objSpecResolver);

                return new TwoChangesetsDiff()
                {
                    SourceChangesetInfo = src.ChangesetInfo,
                    DestinationChangesetInfo = dst.ChangesetInfo,
                    RepInfo = dst.RepInfo
                };
            }

            public static TwoLabelsDiff ForTwoLabelSpecs(
                string srcFullLabelSpec,
                string dstFullLabelSpec,
                IObjectSpecResolver objSpecResolver,
                IRepositorySpecResolver repSpecResolver)
            {
                RepositorySpec repSpec;
                // The second call overwrites repSpec, so RepInfo below is resolved from the
                // destination label's repository.
                MarkerInfo srcLabel = GetLabel(srcFullLabelSpec, objSpecResolver, out repSpec);
                MarkerInfo dstLabel = GetLabel(dstFullLabelSpec, objSpecResolver, out repSpec);

                return new TwoLabelsDiff()
                {
                    SourceLabelInfo = srcLabel,
                    DestinationLabelInfo = dstLabel,
                    RepInfo = repSpecResolver.GetRepInfo(repSpec)
                };
            }

            /// <summary>
            /// Unlike the other builders, this does not catch parse exceptions, so a SpecGenerator
            /// error reaches the caller unchanged. A null or non-label spec still gives
            /// "INCORRECT_SPEC", and an unknown label gives "DOES_NOT_EXIST".
            /// </summary>
            static MarkerInfo GetLabel(
                string fullLabelSpec, IObjectSpecResolver objSpecResolver, out RepositorySpec repSpec)
            {
                MarkerSpec labelSpec = new SpecGenerator().GetObjectSpec(
                    fullLabelSpec, CmConnection.Get().UnityOrgResolver) as MarkerSpec;

                if (labelSpec == null)
                    throw new CmException("INCORRECT_SPEC");

                repSpec = labelSpec.repSpec;

                MarkerInfo result = objSpecResolver.GetObjectInfoFromSpec(labelSpec) as MarkerInfo;

                if (result == null)
                    throw new CmException("DOES_NOT_EXIST", new[]{fullLabelSpec});

                return result;
            }

            /// <summary>
            /// Follows the same steps as ForBranchSpec, with a changeset spec. It also serves both
            /// sides of ForTwoChangesetsSpecs.
            /// </summary>
            public static ChangesetDiff ForChangesetSpec(
                string fullCsSpec,
                IRepositorySpecResolver repSpecResolver,
                IObjectSpecResolver objSpecResolver)
            {
                SpecGenerator specGenerator = new SpecGenerator();
                ChangesetSpec branchSpec = null;

                try
                {
                    branchSpec = specGenerator.GetObjectSpec(fullCsSpec,
                        CmConnection.Get().UnityOrgResolver) as ChangesetSpec;
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat("Cannot resolve branch spec {0}: {1}", fullCsSpec, ex.Message);
                    mLog.DebugFormat(ex.StackTrace);
                }

                if (branchSpec == null)
                    throw new CmException("INCORRECT_SPEC");

                ChangesetInfo csInfo =
                    objSpecResolver.GetObjectInfoFromSpec(branchSpec) as ChangesetInfo;

                RepositoryInfo repInfo = repSpecResolver.GetRepInfo(branchSpec.repSpec);

                if (csInfo == null || repInfo == null)
                    throw new CmException("DOES_NOT_EXIST", new[]{fullCsSpec});

                return new ChangesetDiff()
                {
                    ChangesetInfo = csInfo,
                    RepInfo = repInfo
                };
            }
        }

        /// <summary>
        /// Shared by every builder in Build for its parse-failure logs.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("StartupParameters");
    }
}
