/*
 * Holds one revision of the file in a method history, together with its per-revision results: the
 * downloaded data path, the declaration found in it, a temp file with that declaration's text, an
 * error and a MethodStatus. Most members lock on the instance, because the preparation worker
 * writes this state while the list reads it. A revision is downloaded through SetData or
 * SetLocalData, searched through SetMethod (which also writes the method file), and processed once
 * its Status is assigned.
 */
using System;
using System.IO;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    public class MethodHistoryRevision
    {
        /// <summary>
        /// Checked in order: NotFound and NotConnected statuses come first, then Loading until the
        /// search has run, then whether a declaration was found.
        /// </summary>
        public string ContainsElement
        {
            get
            {
                lock (this)
                {
                    if (Status == MethodStatus.NotFound)
                        return PlasticLocalization.GetString(PlasticLocalization.Name.No);

                    if (Status == MethodStatus.NotConnected)
                        return PlasticLocalization.GetString(PlasticLocalization.Name.RevisionNotConnected);

                    if (!mbIsMethodSearched)
                        return PlasticLocalization.GetString(PlasticLocalization.Name.Loading);

                    if (Method == null)
                        return PlasticLocalization.GetString(PlasticLocalization.Name.No);

                    return PlasticLocalization.GetString(PlasticLocalization.Name.Yes);
                }
            }
        }

        public DateTime Date { get { return mRevision.LocalTimeStamp; } }

        public string Owner { get { return GetSeidName(); } }

        /// <summary>
        /// Revision and branch name are required. The extension may be null and is passed as given
        /// when method temp files are created.
        /// </summary>
        public MethodHistoryRevision(RevisionInfo rev, string brName, string fileExtension)
        {
            if (rev == null)
                throw new ArgumentNullException("rev");

            if (brName == null)
                throw new ArgumentNullException("brName");

            mRevision = rev;
            mBrName = brName;
            mFileExtension = fileExtension;
        }

        public bool IsLocalBranch { get { return BranchName == BRANCH_NAME_LOCAL; } }

        public string Comment
        {
            get
            {
                // A null or empty comment shows as a single dot.
                if (string.IsNullOrEmpty(mRevision.Comment))
                    return ".";

                return mRevision.Comment;
            }
        }

        public long Changeset { get { return mRevision.Changeset; } }

        public string StatusString
        {
            get { return mStatusString; }
            set { mStatusString = value; }
        }

        public string BranchName
        {
            get
            {
                lock (this)
                {
                    return mBrName;
                }
            }
        }

        public RevisionInfo Revision
        {
            get
            {
                lock (this)
                {
                    return mRevision;
                }
            }
        }

        public MethodHistoryRevision RevisionMerge
        {
            get
            {
                lock (this)
                {
                    return mRevisionMerge;
                }
            }
            set { mRevisionMerge = value; }
        }

        internal string Extension
        {
            get
            {
                lock (this)
                {
                    return mFileExtension;
                }
            }
        }

        internal bool UseLocalData
        {
            get
            {
                lock (this)
                {
                    return mbUseLocalData;
                }
            }
        }

        /// <summary>
        /// Marks the data as coming from the local workspace; GetDiffInfo then writes the method
        /// file on demand for such revisions.
        /// </summary>
        internal void SetLocalData(string path)
        {
            lock (this)
            {
                mbUseLocalData = true;
                mDataPath = path;
            }
        }

        public void SetData(string path)
        {
            lock (this)
            {
                mDataPath = path;
            }
        }

        internal string DataPath
        {
            get
            {
                lock (this)
                {
                    return mDataPath;
                }
            }
        }

        /// <summary>
        /// Falls back to the raw SEID data when the name lookup throws, so the owner still shows a
        /// value.
        /// </summary>
        internal string GetSeidName()
        {
            lock (this)
            {
                try
                {
                    return UserInfo.Get().GetNameFromSeidOnDefaultServer(Revision.Owner);
                }
                catch
                {
                    return Revision.Owner.Data;
                }
            }
        }

        public MethodStatus Status
        {
            get
            {
                lock (this)
                {
                    return mStatus;
                }
            }
            // Assigning any status, PendingToSolve included, also marks the differences as
            // processed, which IsRevisionReady checks.
            set
            {
                lock (this)
                {
                    mbAreDifferencesProcessed = true;
                    mStatus = value;
                }
            }
        }

        /// <summary>
        /// True as soon as any data path is assigned; the file itself is not checked.
        /// </summary>
        internal bool IsDownloaded
        {
            get
            {
                lock (this)
                {
                    return mDataPath != null;
                }
            }
        }

        internal string Error
        {
            set
            {
                lock (this)
                {
                    mError = value;
                }
            }
        }

        internal bool ContainErrors
        {
            get
            {
                lock (this)
                {
                    return mError != null;
                }
            }
        }

        /// <summary>
        /// Example: branch /main with changeset 42 gives /main#cs:42.
        /// </summary>
        internal string GetRevSpec()
        {
            lock (this)
            {
                return string.Format("{0}#cs:{1}", mBrName, mRevision.Changeset.ToString());
            }
        }

        public DeclarationInfo Method
        {
            get
            {
                lock (this)
                {
                    return mMethod;
                }
            }
        }

        internal bool IsMethodSearched
        {
            get
            {
                lock (this)
                {
                    return mbIsMethodSearched;
                }
            }
        }

        internal string GetFile(bool bFullFileDifferences)
        {
            if (bFullFileDifferences)
                return DataPath;

            return MethodDataPath;
        }

        /// <summary>
        /// Example with path src/a.cs and method Foo on /main at changeset 42: full-file mode gives
        /// src/a.cs#/main#cs:42, and method mode gives Foo @ src/a.cs#/main#cs:42.
        /// </summary>
        internal string GetSymbolicName(string path, string method, bool bFullFileDifferences)
        {
            if (bFullFileDifferences)
                return string.Format("{0}#{1}", path, GetRevSpec());

            return string.Format("{0} @ {1}#{2}", method, path, GetRevSpec());
        }

        internal bool AreDifferencesProcessed
        {
            get
            {
                lock (this)
                {
                    return mbAreDifferencesProcessed;
                }
            }
        }

        public bool HasMethodData
        {
            get
            {
                lock (this)
                {
                    return mMethodDataPath != null;
                }
            }
        }

        /// <summary>
        /// A null method still counts as searched and means the declaration is absent in this
        /// revision. The file is written after the lock is released, and GenerateMethodData takes
        /// the lock itself.
        /// </summary>
        public void SetMethod(DeclarationInfo method)
        {
            lock (this)
            {
                mbIsMethodSearched = true;
                mMethod = method;
            }

            GenerateMethodData();
        }

        /// <summary>
        /// Returns false before the search or when the write fails. Returns true when the file
        /// already exists or when there is no method to write. A failed write deletes the partial
        /// file and leaves mMethodDataPath null, so a later call tries again.
        /// </summary>
        internal bool GenerateMethodData()
        {
            lock (this)
            {
                if (!mbIsMethodSearched)
                    return false;

                if (mMethodDataPath != null)
                    return true;

                if (mMethod == null)
                    return true;

                string methodFilePath = BaseServices.GetTmpFilePathWithExtension(mFileExtension);

                try
                {
                    File.WriteAllText(methodFilePath, mMethod.Text);
                }
                catch
                {
                    BaseServices.DeleteTmpFile(methodFilePath);
                    return false;
                }

                mMethodDataPath = methodFilePath;
                return true;
            }
        }

        public string MethodDataPath
        {
            get
            {
                lock (this)
                {
                    return mMethodDataPath;
                }
            }
        }

        RevisionInfo mRevision;
        MethodHistoryRevision mRevisionMerge;
        string mBrName;
        string mFileExtension;
        string mDataPath;
        DeclarationInfo mMethod;
        string mMethodDataPath;
        string mError;

        bool mbUseLocalData = false;
        bool mbIsMethodSearched = false;
        /// <summary>
        /// Status until the worker assigns one.
        /// </summary>
        MethodStatus mStatus = MethodStatus.PendingToSolve;
        bool mbAreDifferencesProcessed = false;
        string mStatusString = string.Empty;

        const string BRANCH_NAME_LOCAL = "local";
    }
}
