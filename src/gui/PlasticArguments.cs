/*
 * Turns the GUI's command-line arguments, or a single link string, into read-only settings that
 * startup code queries through properties and HasTo predicates. The array constructor walks the
 * arguments once in ReadArguments, which tries bare flags first, then link forms, then a legacy
 * link rewrite, then bare tool names, and finally key=value pairs dispatched by key into private
 * fields. Connection and configuration values collected on the way are then passed to
 * ClientConfigurationArguments.TryProcess, and when it reports failure the error and every
 * argument, with password and token values masked, are logged. When a key repeats, the later
 * occurrence overwrites the earlier one.
 */
using System;
using System.Collections.Generic;

using Codice;

using PlasticGui.Diff;
using PlasticGui.Gluon.WorkspaceWindow.Views.WorkspaceExplorer;
using PlasticGui.WorkspaceWindow.MergeRequest;

namespace PlasticGui
{
    public class PlasticArguments
    {
        public bool IsFrameStyle
        {
            get { return mbFrameStyle; }
        }

        public bool ShowUsage
        {
            get { return mbShowUsage; }
        }

        /// <summary>
        /// True once a --view value has been accepted by ViewTypeParser; an unparseable value keeps
        /// whatever was there before, which starts as ViewType.None.
        /// </summary>
        public bool ShowView
        {
            get { return mViewToShow != ViewType.None; }
        }

        public bool AskForConfiguration
        {
            get { return mbAskForConfiguration; }
        }

        /// <summary>
        /// mWorkspacePath starts as an empty string rather than null, so an empty --wk= value also
        /// reads as no workspace.
        /// </summary>
        public bool HasWorkspace
        {
            get { return !string.IsNullOrEmpty(mWorkspacePath); }
        }

        public bool HasCommandFile
        {
            get { return !string.IsNullOrEmpty(mCommandFile); }
        }

        public bool IsStartupTest
        {
            get { return mIsStartupTest; }
        }

        public string WorkspacePath
        {
            get { return mWorkspacePath; }
        }

        public string CommandFile
        {
            get { return mCommandFile; }
        }

        public ViewType ViewToShow
        {
            get { return mViewToShow; }
        }

        public int SleepSecs
        {
            get { return mSleepSecs; }
        }

        public string DiffBranch
        {
            get { return mDiffBranch; }
        }

        public string ShowBranch
        {
            get { return mShowBranch; }
        }

        public string DiffChangeset
        {
            get { return mDiffChangeset; }
        }

        public string ShowChangeset
        {
            get { return mShowChangeset; }
        }

        public string DiffChangesetSrc
        {
            get { return mDiffChangesetSrc; }
        }

        public string DiffChangesetDst
        {
            get { return mDiffChangesetDst; }
        }
        public string RepositoryPlasticLink
        {
            get { return mRepositoryPlasticLink; }
        }

        public string FilePlasticLink
        {
            get { return mFilePlasticLink; }
        }

        public string DiffPlasticLink
        {
            get { return mDiffPlasticLink; }
        }

        public string CodeReviewPlasticLink
        {
            get { return mCodeReviewPlasticLink; }
        }

        public string MergeFrom
        {
            get { return mMergeFrom; }
        }

        public string MergeTo
        {
            get { return mMergeTo; }
        }

        public string BranchExplorer
        {
            get { return mBranchExplorer; }
        }

        public string Annotate
        {
            get { return mAnnotate; }
        }

        public string AnnotatePath
        {
            get { return mAnnotatePath; }
        }

        public bool HasToLaunchAnnotate()
        {
            return !string.IsNullOrEmpty(mAnnotate);
        }

        /// <summary>
        /// Maps the --theme value to three states: exactly "dark" gives true and exactly "light"
        /// gives false. A missing value, or any other value including a differently cased "Dark",
        /// gives null, because the comparison is ordinal and case-sensitive.
        /// </summary>
        public bool? UseDarkTheme
        {
            get
            {
                if (string.IsNullOrEmpty(mTheme))
                    return null;

                if (mTheme.Equals("dark"))
                    return true;

                if (mTheme.Equals("light"))
                    return false;

                return null;
            }
        }

        public bool LaunchXMerge
        {
            get { return mbLaunchXMerge; }
        }

        public bool LaunchSemanticMerge
        {
            get { return mbLaunchSemanticMerge; }
        }

        public bool LaunchBinMerge
        {
            get { return mbLaunchBinMerge; }
        }

        public bool Preferences
        {
            get { return mPreferences; }
        }

        public bool CreateWorkspace
        {
            get { return mCreateWorkspace; }
        }

        public bool HasToOpenRepository()
        {
            return !string.IsNullOrEmpty(mRepositoryPlasticLink);
        }
        
        public bool HasToProcessFilePlasticLink()
        {
            return !string.IsNullOrEmpty(mFilePlasticLink);
        }

        /// <summary>
        /// Returns true when any single diff target is set. The source/destination pair counts only
        /// when both halves are present, so --diffchangesetsrc alone does not launch a diff.
        /// </summary>
        public bool HasToLaunchDiff()
        {
            if (!string.IsNullOrEmpty(mDiffBranch))
                return true;
            
            if (!string.IsNullOrEmpty(mShowBranch))
                return true;
            
            if (!string.IsNullOrEmpty(mDiffChangeset))
                return true;
            
            if (!string.IsNullOrEmpty(mShowChangeset))
                return true;
            
            if (!string.IsNullOrEmpty(mDiffChangesetSrc) && 
                !string.IsNullOrEmpty(mDiffChangesetDst))
                return true;

            if (!string.IsNullOrEmpty(mDiffPlasticLink))
                return true;

            return false;
        }

        public bool HasToLaunchCodeReview()
        {
            return !string.IsNullOrEmpty(mCodeReviewPlasticLink);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as (a repository link ending in
        /// ?ui=gluon) or (a file link ending in ?ui=gluon). The suffix test is case-sensitive, and
        /// diff or code review links are never considered here.
        /// </summary>
        public bool HasToLaunchGluon()
        {
            return !string.IsNullOrEmpty(mRepositoryPlasticLink)
                && mRepositoryPlasticLink.EndsWith("?ui=gluon")
                || !string.IsNullOrEmpty(mFilePlasticLink)
                && mFilePlasticLink.EndsWith("?ui=gluon");
        }

        public bool HasToHandlePlasticLink()
        {
            return !string.IsNullOrEmpty(mRepositoryPlasticLink)
                || !string.IsNullOrEmpty(mFilePlasticLink)
                || !string.IsNullOrEmpty(mCodeReviewPlasticLink)
                || !string.IsNullOrEmpty(mDiffPlasticLink);
        }

        /// <summary>
        /// ReadArguments must run first because it fills the configuration fields passed to
        /// TryProcess. When TryProcess returns true the constructor ends without logging. Otherwise
        /// the log shows the arguments after ReadArguments may have rewritten legacy links in this
        /// same array.
        /// </summary>
        public PlasticArguments(string[] args)
        {
            ReadArguments(args);

            string error;

            if (Codice.Client.Common.ClientConfigurationArguments.TryProcess(
                    mClientConf,
                    mWorkingMode,
                    mUser,
                    mPassword,
                    mToken,
                    mServer,
                    mCacheServer,
                    mTokenConfPath,
                    mCloudRegionsConf,
                    mUnityOrgsConfPath,
                    out error))
                return;

            mLog.ErrorFormat(
                "Unexpected error processing arguments: {0}",
                error);

            // Each argument goes through HideSecretValue, so --password and --token values are
            // logged as ****; null entries pass through unchanged.
            foreach (string arg in args)
                mLog.DebugFormat("Argument: {0}", HideSecretValue(arg));
        }

        /// <summary>
        /// Handles a single link without ReadArguments or TryProcess, so only the four link fields
        /// can be set. A string that matches no link kind leaves every field at its default.
        /// </summary>
        public PlasticArguments(string url)
        {
            ProcessPlasticLinkArgument(url);
        }

        /// <summary>
        /// The first check that matches consumes the argument through continue, so the order of the
        /// checks decides precedence. Null entries are skipped. Anything that matches nothing,
        /// including unknown keys and arguments without =, is ignored silently.
        /// </summary>
        void ReadArguments(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == null)
                    continue;

                if (IsUsageArgument(args[i]))
                {
                    mbShowUsage = true;
                    continue;
                }

                if (args[i] == CONFIGURE_ARG)
                {
                    mbAskForConfiguration = true;
                    continue;
                }

                // --startup-test ends parsing at once with return. Every argument after it is
                // ignored, including configuration values that TryProcess would otherwise receive.
                if (args[i] == STARTUP_TEST_ARG)
                {
                    mIsStartupTest = true;
                    return;
                }

                if (args[i] == PREFERENCES_ARG)
                {
                    mPreferences = true;
                    continue;
                }

                if (args[i] == CREATE_WORKSPACE_ARG)
                {
                    mCreateWorkspace = true;
                    continue;
                }

                // Link forms are tested before the legacy rewrite, so a link that one of the link
                // checkers accepts is stored verbatim.
                if (ProcessPlasticLinkArgument(args[i]))
                    continue;

                // Writes back into the caller's array. A legacy link becomes a --key=value string,
                // which then falls through to the key/value handling below.
                args[i] = ProcessLegacyPlasticLinkArgument(args[i]);

                // xmerge, semanticmerge and binmerge are bare words with no -- prefix and no =, so
                // they are matched whole before any key parsing.
                if (ProcessApplicationArgument(args[i]))
                    continue;

                // Requires an = after at least one character. This also guarantees that the split
                // in ReadArgumentValue yields a second element.
                if (!IsKeyValueArgument(args[i]))
                    continue;

                string argumentKey = ReadArgumentKey(args[i]);

                string argumentValue = ReadArgumentValue(args[i]);

                if (argumentKey == WK_ARG)
                {
                    mWorkspacePath = argumentValue;
                    continue;
                }

                if (argumentKey == VIEW_ARG)
                {
                    ViewType viewToShow;

                    // A value that ViewTypeParser rejects leaves mViewToShow unchanged, so an
                    // earlier valid --view survives a later invalid one.
                    if (ViewTypeParser.TryParse(argumentValue, out viewToShow))
                        mViewToShow = viewToShow;

                    continue;
                }

                if (argumentKey == COMMAND_FILE_ARG)
                {
                    mCommandFile = argumentValue;
                    continue;
                }

                if (argumentKey == STYLE_ARG)
                {
                    // Any --style value other than exactly "frame" turns frame style off, and the
                    // last --style given wins.
                    mbFrameStyle = argumentValue == FRAME_STYLE;
                    continue;
                }

                if (argumentKey == CLIENT_CONF_ARG)
                {
                    mClientConf = argumentValue;
                    continue;
                }

                if (argumentKey == TOKENS_CONF_ARG)
                {
                    mTokenConfPath = argumentValue;
                    continue;
                }

                if (argumentKey == CLOUDREGIONS_CONF_ARG)
                {
                    mCloudRegionsConf = argumentValue;
                    continue;
                }

                if (argumentKey == UNITYORGS_CONF_ARG)
                {
                    mUnityOrgsConfPath = argumentValue;
                    continue;
                }

                if (argumentKey == WORKING_MODE_ARG)
                {
                    mWorkingMode = argumentValue;
                    continue;
                }

                if (argumentKey == USER_ARG)
                {
                    mUser = argumentValue;
                    continue;
                }

                if (argumentKey == PASSWORD_ARG)
                {
                    mPassword = argumentValue;
                    continue;
                }

                if (argumentKey == TOKEN_ARG)
                {
                    mToken = argumentValue;
                    continue;
                }

                if (argumentKey == SERVER_ARG)
                {
                    mServer = argumentValue;
                    continue;
                }

                if (argumentKey == CACHE_SERVER_ARG)
                {
                    mCacheServer = argumentValue;
                    continue;
                }

                if (argumentKey == SLEEP_ARG)
                {
                    // --sleep=5 gives 5. A non-numeric value such as --sleep=abc makes int.Parse
                    // throw FormatException, and that exception propagates out of the constructor.
                    mSleepSecs = int.Parse(argumentValue);
                    continue;
                }

                if (argumentKey == DIFF_BRANCH_ARG)
                {
                    mDiffBranch = argumentValue;
                    continue;
                }

                // The branch-diff key from IssueTrackerExtensionConstants fills ShowBranch, kept
                // separate from --diffbranch, which fills DiffBranch.
                if (argumentKey == Codice.Client.IssueTracker.IssueTrackerExtensionConstants.BRANCH_DIFF_PARAMETER)
                {
                    mShowBranch = argumentValue;
                    continue;
                }

                if (argumentKey == DIFF_CHANGESET_ARG)
                {
                    mDiffChangeset = argumentValue;
                    continue;
                }

                if (argumentKey == Codice.Client.IssueTracker.IssueTrackerExtensionConstants.CSET_DIFF_PARAMETER)
                {
                    mShowChangeset = argumentValue;
                    continue;
                }

                if (argumentKey == DIFF_CHANGESET_SRC_ARG)
                {
                    mDiffChangesetSrc = argumentValue;
                    continue;
                }

                if (argumentKey == DIFF_CHANGESET_DST_ARG)
                {
                    mDiffChangesetDst = argumentValue;
                    continue;
                }

                if (argumentKey == MERGE_FROM_ARG)
                {
                    mMergeFrom = argumentValue;
                    continue;
                }

                if (argumentKey == MERGE_TO_ARG)
                {
                    mMergeTo = argumentValue;
                    continue;
                }

                if (argumentKey == THEME_ARG)
                {
                    mTheme = argumentValue;
                    continue;
                }

                if (argumentKey == BRANCH_EXPLORER_ARG)
                {
                    mBranchExplorer = argumentValue;
                    continue;
                }

                if (argumentKey == ANNOTATE_ARG)
                {
                    mAnnotate = argumentValue;
                    continue;
                }

                if (argumentKey == ANNOTATE_PATH_ARG)
                {
                    mAnnotatePath = argumentValue;
                    continue;
                }
            }
        }

        /// <summary>
        /// Both --merge and --to must be non-empty; either one alone returns false.
        /// </summary>
        public bool HasToShowMerge()
        {
            return !string.IsNullOrEmpty(mMergeFrom)
                && !string.IsNullOrEmpty(mMergeTo);
        }

        /// <summary>
        /// Sets the matching flag and returns true only when the argument is exactly one of the
        /// three tool names. Several of these flags can be set in one run.
        /// </summary>
        bool ProcessApplicationArgument(string argument)
        {
            if (argument == LAUNCH_XMERGE_ARG)
            {
                mbLaunchXMerge = true;
                return true;
            }

            if (argument == LAUNCH_SEMANTICMERGE_ARG)
            {
                mbLaunchSemanticMerge = true;
                return true;
            }

            if (argument == LAUNCH_BINMERGE_ARG)
            {
                mbLaunchBinMerge = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries the four link kinds in a fixed order: repository, file, diff, then code review.
        /// The argument is stored only in the first field whose checker accepts it, so it never
        /// fills two link fields.
        /// </summary>
        bool ProcessPlasticLinkArgument(string arg)
        {
            if (IsRepositoryPlasticLink.Check(arg))
            {
                mRepositoryPlasticLink = arg;
                return true;
            }

            if (IsFilePlasticLink.FromArgs(arg))
            {
                mFilePlasticLink = arg;
                return true;
            }

            if (IsDiffPlasticLink.CheckIsDiffPlasticlink(arg))
            {
                mDiffPlasticLink = arg;
                return true;
            }

            if (IsCodeReviewPlasticLink.ForId(arg))
            {
                mCodeReviewPlasticLink = arg;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the text before the first =; for "--wk=a=b" the key is "--wk".
        /// </summary>
        string ReadArgumentKey(string argument)
        {
            return argument.Split(EQUALS)[0];
        }

        /// <summary>
        /// Splits into at most two parts, so the value keeps any further = signs: "--wk=a=b" gives
        /// "a=b" and "--wk=" gives an empty string. Callers check IsKeyValueArgument first, or
        /// index 1 would be out of range.
        /// </summary>
        string ReadArgumentValue(string argument)
        {
            return argument.Split(new char[] { EQUALS }, 2)[1];
        }

        /// <summary>
        /// An = at position 0, as in "=x", is rejected, so an argument with an empty key is never
        /// read.
        /// </summary>
        bool IsKeyValueArgument(string argument)
        {
            return argument.IndexOf(EQUALS) > 0;
        }

        bool IsUsageArgument(string argument)
        {
            return argument == HELP_ARG ||
                argument == HELP_SHORT_ARG ||
                argument == USAGE_ARG ||
                argument == USAGE_SHORT_ARG;
        }

        /// <summary>
        /// Masks the value only when the key before the first = is exactly --password or --token,
        /// so "--password=secret" becomes "--password=****". Null, and arguments without a key
        /// before an =, are returned as they are.
        /// </summary>
        static string HideSecretValue(string arg)
        {
            if (arg == null || arg.IndexOf(EQUALS) <= 0)
                return arg;

            string key = arg.Substring(0, arg.IndexOf(EQUALS));

            if (key == PASSWORD_ARG || key == TOKEN_ARG)
                return key + EQUALS + "****";

            return arg;
        }

        static string ProcessLegacyPlasticLinkArgument(string arg)
        {
            if (!IsPlasticLink.Check(arg))
                return arg;

            arg = arg.Remove(0, "plastic://".Length);

            arg = "--" + Codice.Utils.URLUtils.Get().UnEscapeUrl(arg);

            return arg;
        }

        /// <summary>
        /// Starts empty rather than null, and ReadArgumentValue always returns a string, so
        /// WorkspacePath is never null.
        /// </summary>
        string mWorkspacePath = string.Empty;
        string mCommandFile;

        /// <summary>
        /// These configuration and credential values have no getters; they are collected only to be
        /// forwarded to ClientConfigurationArguments.TryProcess in the constructor.
        /// </summary>
        string mClientConf;
        string mTokenConfPath;
        string mCloudRegionsConf;
        string mUnityOrgsConfPath;
        string mWorkingMode;
        string mUser;
        string mPassword;
        string mToken;
        string mServer;
        string mCacheServer;

        string mDiffBranch;
        string mShowBranch;
        string mDiffChangeset;
        string mShowChangeset;
        string mDiffChangesetSrc;
        string mDiffChangesetDst;

        string mMergeFrom;
        string mMergeTo;

        string mTheme;

        string mRepositoryPlasticLink;
        string mFilePlasticLink;
        string mDiffPlasticLink;
        string mCodeReviewPlasticLink;
        string mBranchExplorer;
        string mAnnotate;
        string mAnnotatePath;

        ViewType mViewToShow = ViewType.None;

        /// <summary>
        /// -1 marks that no --sleep argument was given.
        /// </summary>
        int mSleepSecs = -1;

        bool mPreferences;
        bool mCreateWorkspace;
        bool mIsStartupTest = false;
        bool mbShowUsage = false;
        bool mbFrameStyle = false;
        bool mbAskForConfiguration = false;
        bool mbLaunchXMerge = false;
        bool mbLaunchBinMerge = false;
        bool mbLaunchSemanticMerge = false;

        /// <summary>
        /// Separator between key and value in key=value arguments, also used by HideSecretValue to
        /// find the key.
        /// </summary>
        const char EQUALS = '=';

        const string FRAME_STYLE = "frame";
        const string WK_ARG = "--wk";
        const string VIEW_ARG = "--view";
        const string COMMAND_FILE_ARG = "--command-file";
        const string STARTUP_TEST_ARG = "--startup-test";
        const string SLEEP_ARG = "--sleep";
        const string STYLE_ARG = "--style";
        const string CLIENT_CONF_ARG = "--clientconf";
        const string TOKENS_CONF_ARG = "--tokensconf";
        const string CLOUDREGIONS_CONF_ARG = "--cloudregionsconf";
        const string UNITYORGS_CONF_ARG = "--unityorgsconf";
        const string WORKING_MODE_ARG = "--workingmode";
        const string USER_ARG = "--username";
        const string PASSWORD_ARG = "--password";
        const string TOKEN_ARG = "--token";
        const string SERVER_ARG = "--server";
        const string CACHE_SERVER_ARG = "--cacheserver";
        const string CONFIGURE_ARG = "--configure";
        const string THEME_ARG = "--theme";

        const string HELP_ARG = "--help";
        const string HELP_SHORT_ARG = "-h";
        const string USAGE_ARG = "--?";
        const string USAGE_SHORT_ARG = "-?";

        const string DIFF_BRANCH_ARG = "--diffbranch";
        const string DIFF_CHANGESET_ARG = "--diffchangeset";
        const string DIFF_CHANGESET_SRC_ARG = "--diffchangesetsrc";
        const string DIFF_CHANGESET_DST_ARG = "--diffchangesetdst";

        /// <summary>
        /// Bare tool names that ProcessApplicationArgument matches whole, without a -- prefix.
        /// </summary>
        const string LAUNCH_XMERGE_ARG = "xmerge";
        const string LAUNCH_SEMANTICMERGE_ARG = "semanticmerge";
        const string LAUNCH_BINMERGE_ARG = "binmerge";

        /// <summary>
        /// --merge and --to are acted on only together; see HasToShowMerge.
        /// </summary>
        const string MERGE_FROM_ARG = "--merge";
        const string MERGE_TO_ARG = "--to";

        const string BRANCH_EXPLORER_ARG = "--branchexplorer";
        const string PREFERENCES_ARG = "--preferences";
        const string CREATE_WORKSPACE_ARG = "--createworkspace";

        const string ANNOTATE_ARG = "--annotate";
        const string ANNOTATE_PATH_ARG = "--annotatepath";

        static readonly Codice.LogWrapper.ILog mLog = Codice.LogWrapper.LogManager.GetLogger("PlasticArguments");
    }
}
