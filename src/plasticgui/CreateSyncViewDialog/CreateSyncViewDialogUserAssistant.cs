/*
 * Works out the source and destination repositories and a free name for a new sync view from the
 * repository spec the user picked. The constructor parses that spec. If its server is remote, the
 * spec becomes the destination; otherwise it becomes the source. CalculateData must be called
 * afterwards to fill in the other side: the same repository name on the local server, or on the
 * cloud server for a local spec. A side whose repository does not exist stays null, and the
 * NeedToCreate and ToBeCreated methods report the spec that still has to be created.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Sync;

namespace PlasticGui.CreateSyncViewDialog
{
    public class CreateSyncViewDialogUserAssistant
    {
        public CreateSyncViewDialogUserAssistant(
            List<SyncView> existingSyncViews,
            string localServer,
            string cloudServer,
            IRepositoryChecker repositoryChecker,
            string userRepSpec)
        {
            mExistingSyncViews = existingSyncViews;
            mLocalServer = localServer;
            mCloudServer = cloudServer;
            mRepositoryChecker = repositoryChecker;
            mUserRepSpecString = userRepSpec;

            mSpecGenerator = new Codice.Client.Common.SpecGenerator();

            InitializeData();
        }

        /// <summary>
        /// Already made unique against the existing sync views, so it can be proposed as is.
        /// </summary>
        public string GetProposedSyncViewName()
        {
            return mProposedSyncViewName;
        }

        /// <summary>
        /// Returns empty until a source repository is known to exist, even if a source spec string
        /// has been computed.
        /// </summary>
        public string GetSourceRepSpec()
        {
            if (mSrcRepSpec == null)
                return string.Empty;

            return mSrcRepSpecString;
        }

        public string GetDestinationRepSpec()
        {
            if (mDstRepSpec == null)
                return string.Empty;

            return mDstRepSpecString;
        }

        /// <summary>
        /// The source is checked first, so only one spec is returned even if both sides are
        /// missing.
        /// </summary>
        public string GetRepSpecToBeCreated()
        {
            if (NeedToCreateSourceRepository())
                return GetSourceRepSpecToBeCreated();

            if (NeedToCreateDestinationRepository())
                return GetDestinationRepSpecToBeCreated();

            return string.Empty;
        }

        /// <summary>
        /// Returns the computed string whether or not the repository exists; it is empty before
        /// CalculateData when the user's spec was remote.
        /// </summary>
        public string GetSourceRepSpecToBeCreated()
        {
            return mSrcRepSpecString;
        }

        public string GetDestinationRepSpecToBeCreated()
        {
            return mDstRepSpecString;
        }

        public string GetSourceServer()
        {
            return mSrcRepSpec == null ?
                string.Empty :
                mSrcRepSpec.Server;
        }

        /// <summary>
        /// When no destination exists yet, the cloud server is offered as the place to create one.
        /// </summary>
        public string GetDestinationServer()
        {
            if (mDstRepSpec != null)
                return mDstRepSpec.Server;

            if (!string.IsNullOrEmpty(mCloudServer))
                return mCloudServer;

            return string.Empty;
        }

        public bool NeedToCreateSourceRepository()
        {
            return mSrcRepSpec == null;
        }

        /// <summary>
        /// With no cloud server configured, a missing destination does not count as something to
        /// create.
        /// </summary>
        public bool NeedToCreateDestinationRepository()
        {
            return mDstRepSpec == null && !string.IsNullOrEmpty(mCloudServer);
        }

        /// <summary>
        /// Example: for user spec "proj@srv:8087" with local server "local", the server is remote,
        /// so the source string becomes "proj@local". If that repository does not exist,
        /// mSrcRepSpec stays null and GetRepSpecToBeCreated returns "proj@local". For a local user
        /// spec and no cloud server, nothing is computed.
        /// </summary>
        public void CalculateData()
        {
            if (IsRemoteServer(mUserRepSpec.Server))
            {
                mSrcRepSpecString = string.Format("{0}@{1}",
                    mUserRepSpec.Name, mLocalServer);
                mSrcRepSpec = GetRepositorySpecIfExist(mSrcRepSpecString, mSpecGenerator);
                return;
            }

            if (string.IsNullOrEmpty(mCloudServer))
                return;

            mDstRepSpecString = string.Format("{0}@{1}",
                mUserRepSpec.Name, mCloudServer);
            mDstRepSpec = GetRepositorySpecIfExist(mDstRepSpecString, mSpecGenerator);
        }

        void InitializeData()
        {
            // Parsed once here; every later remote or local decision uses this server.
            mUserRepSpec = mSpecGenerator.GenRepositorySpec(
                false, mUserRepSpecString, Codice.Client.Common.CmConnection.Get().UnityOrgResolver);

            string proposedSyncViewName;

            if (IsRemoteServer(mUserRepSpec.Server))
            {
                proposedSyncViewName = PlasticLocalization.GetString(
                    PlasticLocalization.Name.SyncToRepository, mUserRepSpecString);

                mProposedSyncViewName = SyncViewNameChecker.
                    GetNonExistingSyncViewName(proposedSyncViewName, mExistingSyncViews);

                mDstRepSpec = mUserRepSpec;
                mDstRepSpecString = mUserRepSpecString;
                return;
            }

            proposedSyncViewName = PlasticLocalization.GetString(
                PlasticLocalization.Name.SyncFromRepository, mUserRepSpecString);

            mProposedSyncViewName = SyncViewNameChecker.
                GetNonExistingSyncViewName(proposedSyncViewName, mExistingSyncViews);

            mSrcRepSpec = mUserRepSpec;
            mSrcRepSpecString = mUserRepSpecString;
        }

        RepositorySpec GetRepositorySpecIfExist(
            string srcRepSpec,
            Codice.Client.Common.SpecGenerator specGenerator)
        {
            // Existence is checked before parsing, so a missing repository gives null without
            // building a spec.
            if (!mRepositoryChecker.RepositoryExists(srcRepSpec))
                return null;

            return specGenerator.GenRepositorySpec(
                false, srcRepSpec, Codice.Client.Common.CmConnection.Get().UnityOrgResolver);
        }

        /// <summary>
        /// A server counts as local when it is empty, "local", starts with "localhost:", or equals
        /// the configured local server; anything else is remote.
        /// </summary>
        bool IsRemoteServer(string serverSpec)
        {
            if (string.IsNullOrEmpty(serverSpec))
                return false;

            if (serverSpec == "local")
                return false;

            if (serverSpec.StartsWith(LOCALHOST + ":"))
                return false;

            if (serverSpec == mLocalServer)
                return false;

            return true;
        }

        RepositorySpec mUserRepSpec;
        RepositorySpec mSrcRepSpec;
        RepositorySpec mDstRepSpec;

        /// <summary>
        /// Start empty so the ToBeCreated getters never return null before CalculateData.
        /// </summary>
        string mSrcRepSpecString = string.Empty;
        string mDstRepSpecString = string.Empty;
        string mProposedSyncViewName;

        readonly List<SyncView> mExistingSyncViews;
        readonly string mLocalServer;
        readonly string mCloudServer;
        readonly IRepositoryChecker mRepositoryChecker;
        readonly string mUserRepSpecString;
        readonly Codice.Client.Common.SpecGenerator mSpecGenerator;

        const string LOCALHOST = "localhost";
    }
}
