/*
 * Builds the list of user accounts shown in the GUI from the persisted server profiles and the
 * client.conf settings, and writes account changes back to both stores. Load turns each profile
 * into a candidate account through AddProfileToList, which merges profiles that belong to the same
 * user. It then adds the client.conf account and sorts the result with UserAccountComparer.
 * SaveAccount is shared by account creation and EditAccount: it fills client.conf only when
 * client.conf has no auth info yet, and it always saves a profile. Deletion removes only the
 * profiles that no other account shares, then points client.conf at a nearby fallback account or
 * clears its auth info.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Codice.Client.Common;
using Codice.Client.Common.Authentication;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using Codice.CM.Common;
using Codice.LogWrapper;
using PlasticGui.Configuration.CloudEdition.Welcome;
using ConfigurationActions = PlasticGui.Configuration.TeamEdition.ConfigurationActions;

namespace PlasticGui.WorkspaceWindow.Home
{
    public static class UserAccounts
    {
        /// <summary>
        /// Reads client.conf and the persistent profiles itself. Each reader logs a failure and
        /// returns null, and the overload below treats null as an empty source instead of throwing.
        /// </summary>
        public static List<UserAccount> Load()
        {
            return Load(
                GetClientConfigData(),
                GetServerProfiles(),
                EditionToken.IsCloudEdition());
        }

        /// <summary>
        /// Profiles are added before client.conf, so a client.conf account that matches an existing
        /// one is merged into it rather than listed twice. The account returned, merged or new, is
        /// then flagged as holding the client.conf profile.
        /// </summary>
        public static List<UserAccount> Load(
            ClientConfigData clientConfig,
            List<ServerProfile> profiles,
            bool isCloudEdition)
        {
            List<UserAccount> result = new List<UserAccount>();
            UserNameResolver userResolver = new UserNameResolver();

            AddProfiles(
                result,
                userResolver,
                profiles);

            UserAccount account = AddClientConfProfile(
                result,
                clientConfig,
                userResolver,
                isCloudEdition);

            // Null when client.conf is missing, empty or unreadable, so no account gets the flag.
            if (account != null)
                account.HasClientConfProfile = true;

            // Orders by account type, user name and server, then by profile count and profile
            // servers; see UserAccountComparer.
            result.Sort(new UserAccountComparer());
            return result;
        }

        public static void SetCloudServerToIncompleteAccounts(string cloudServer)
        {
            SetCloudServerToIncompleteProfiles(cloudServer);
            SetCloudServerToIncompleteClientConfig(cloudServer);
        }

        /// <summary>
        /// Saves a user account with the first available server organization. If a non supported server is found, it will be skipped to try
        /// with the next one.
        /// </summary>
        /// <param name="organizations">The list of organizations to test if they are supported by the AuthProvider.</param>
        public static void SaveAccountWithFirstAvailableServerInThreadWaiter(
                        string user, string clearPassword, SEIDWorkingMode workingMode, List<string> organizations,
                        string authProviderUrlAction, IPlasticWebRestApi restApi, IAuthenticationProgressControls progressControls,
                        Action<string> onAccountCreated, Action<string> onError)
        {
            // Progress is shown before the modal wait starts and is hidden first thing in the
            // after-operation delegate, whatever the outcome.
            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.GettingOrganizationsCompatibleWithAuthProvider, authProviderUrlAction));

            // Both locals are written by the worker delegate and read by the after-operation
            // delegate once the waiter has finished.
            SsoProvidersResponse providers = null;
            string resultOrganization = null;

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Organizations are tried in list order, and the first one whose SSO providers
                    // include one with exactly the requested UrlAction wins. For example, with [a,
                    // b] where only b lists it, a is queried and rejected, then b is chosen. With
                    // an empty list nothing is queried and providers stays null.
                    foreach (string organization in organizations)
                    {
                        providers = restApi.GetSSOProviders(organization);
                        // A provider error aborts the whole search instead of moving on to the
                        // next organization. The throw is caught by the waiter and surfaces as
                        // waiter.Exception.
                        if (providers.Error != null)
                            throw new Exception(providers.Error.Message);

                        foreach (SsoProvider provider in providers.SSOProviders)
                        {
                            if (!provider.UrlAction.Equals(authProviderUrlAction))
                                continue;
                            resultOrganization = organization;
                            // Leaves the delegate, which ends both loops at the first match.
                            return;
                        }
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.LogException("UserAccounts", waiter.Exception);
                        onError(waiter.Exception.Message);
                        return;
                    }

                    if (providers != null && providers.Error != null)
                    {
                        onError(providers.Error.Message);
                        return;
                    }

                    // The account is saved even when no organization matched, in which case the
                    // "*@cloud" server name is used. SaveAccount reports its own success or
                    // failure through onAccountCreated and onError.
                    UserAccounts.SaveAccount(
                        string.IsNullOrEmpty(resultOrganization) ? "*@cloud" : resultOrganization,
                        user, clearPassword,
                        workingMode, onAccountCreated, onError);

                    // The welcome page is fetched only for a matching organization.
                    if (string.IsNullOrEmpty(resultOrganization))
                        return;

                    //Adding the profile for the organization that really
                    //supports the autheticator so that user jobs can be visualized
                    GetWelcomePage.Run(restApi, resultOrganization, false);
                });
        }

        /// <summary>
        /// Returns the saved profile. If any step throws, it reports through onError, logs, and
        /// returns null; EditAccount relies on that null to leave the old account untouched. Steps
        /// after a throwing one are skipped, so client.conf may already have been written when a
        /// later step fails.
        /// </summary>
        public static ServerProfile SaveAccount(
            string server, string user, string clearPassword,
            SEIDWorkingMode workingMode,
            Action<string> onAccountCreated, Action<string> onError, string proxy = null)
        {
            try
            {
                // client.conf receives this account only when no auth info is configured yet.
                // Otherwise the existing client.conf account is kept and only a profile is added.
                if (!ClientConfig.HasAuthInfoConfigured())
                {
                    ConfigurationActions.SaveClientConfig(
                        server, workingMode, user, clearPassword, proxy);
                }

                ServerProfile profile = ProfilesConfig.SaveProfile(
                    server, workingMode, user, clearPassword);

                // In the cloud edition, a cloud profile also needs a "local" profile, which is
                // built from this one unless a persistent one exists.
                if (profile != null
                    && profile.IsCloud()
                    && EditionToken.IsCloudEdition())
                {
                    CreateLocalProfileIfRequired(profile);
                }

                // For SSO, LDAP and external SSO modes, the clear password is also stored as a
                // token for this server and user.
                if(workingMode == SEIDWorkingMode.SSOWorkingMode
                ||  workingMode == SEIDWorkingMode.LDAPWorkingMode
                ||  workingMode == SEIDWorkingMode.ExternalSSOWorkingMode)
                    Plastic.API.SaveToken(server, user, clearPassword, user);

                // Drops any credentials the shared connection keeps for this server once the new
                // ones are stored.
                CmConnection.Get().RemoveCredentials(server);

                // Callers may pass null for either callback; EditAccount passes null for
                // onAccountCreated.
                if (onAccountCreated != null)
                    onAccountCreated(user);

                return profile;
            }
            catch (Exception ex)
            {
                if (onError != null)
                    onError(ex.Message);

                ExceptionsHandler.LogException("UserAccounts", ex);
                return null;
            }
        }

        /// <summary>
        /// Picks the account to fall back to when account goes away: first its neighbour among
        /// accounts of the same type, otherwise its neighbour in the whole list. Returns null when
        /// account is not in the list or is the only entry.
        /// </summary>
        public static UserAccount FindNearestAccount(
            UserAccount account,
            List<UserAccount> accounts)
        {
            if (!accounts.Contains(account))
                return null;

            if (accounts.Count == 1)
                return null;

            List<UserAccount> sameTypeAccounts = accounts
                .Where(x => x.AccountType == account.AccountType)
                .ToList();

            // Example: in the sorted list [Cloud u1, OnPrem u2, OnPrem u3] with target u2, the
            // same-type list is [u2, u3]; u2 sits at index 0, so u3 is chosen. For target Cloud u1
            // the same-type list holds only u1, so the whole list is searched and OnPrem u2 is
            // returned.
            return FindNearest(account, sameTypeAccounts) ?? FindNearest(account, accounts);
        }

        /// <summary>
        /// Returns the element before target, or the one after it when target is first. Returns
        /// default(T) when target is absent or alone. Contains and IndexOf use the element type's
        /// equality, and IndexOf takes the first match.
        /// </summary>
        static T FindNearest<T>(T target, List<T> list)
        {
            if (!list.Contains(target))
                return default(T);

            if (list.Count == 1)
                return default(T);

            int currentIndex = list.IndexOf(target);

            //We prefer selecting the previous one, that seems more natural for 
            //humans than selecting the following. 
            //Think about Gmail, Slack or any mail/chat client
            if (currentIndex == 0)
                return list[1];

            return list[currentIndex - 1];
        }

        /// <summary>
        /// The new settings are saved first, and the old account's profiles are deleted only once
        /// that save has succeeded, so a failed save leaves the old account intact.
        /// </summary>
        public static void EditAccount(
            UserAccount account,
            string server,
            string user,
            string clearPassword,
            SEIDWorkingMode workingMode,
            Action<string> onError,
            string proxy)
        {
            ServerProfile profile = SaveAccount(
                server,
                user,
                clearPassword,
                workingMode,
                null,
                onError,
                proxy);

            if (profile == null)
                return;

            // The list is reloaded after the save, so the sharing check in FindProfilesToDelete
            // sees the current profiles, including the one just saved.
            DeleteAccountProfiles(account, Load());
            // isCloud is false, so no local profile is created here; SaveAccount has already done
            // that for cloud profiles in the cloud edition.
            UpdateClientConfigAfterDeletingAccount(account, profile, false);
        }

        /// <summary>
        /// accounts must still contain accountToDelete. Otherwise FindNearestAccount returns null
        /// and the client.conf auth info is cleared.
        /// </summary>
        public static void DeleteAccount(UserAccount accountToDelete, List<UserAccount> accounts)
        {
            // Profiles are deleted from storage first. The fallback is then chosen from the
            // in-memory list, which this method does not change.
            DeleteAccountProfiles(accountToDelete, accounts);

            UserAccount fallbackAccount = FindNearestAccount(accountToDelete, accounts);

            // With no fallback account, client.conf is left with no auth info.
            if (fallbackAccount == null)
            {
                ConfigurationActions.ClearAuthInfoFromClientConfig();
                return;
            }

            // fallback has been set to temporary account, not stored in the profiles config
            UpdateClientConfigAfterDeletingAccount(
                accountToDelete,
                fallbackAccount.Profiles.FirstOrDefault(),
                fallbackAccount.AccountType == UserAccount.Type.Cloud);
        }

        /// <summary>
        /// Removes from storage only those profiles of accountToDelete whose names no other profile
        /// in accounts shares.
        /// </summary>
        static void DeleteAccountProfiles(
            UserAccount accountToDelete,
            List<UserAccount> accounts)
        {
            List<ServerProfile> profilesToDelete = FindProfilesToDelete(
                accountToDelete, accounts);

            ProfilesConfig.DeleteProfiles(profilesToDelete);
        }

        /// <summary>
        /// client.conf is pointed at the fallback only when the deleted account was the one loaded
        /// from client.conf; other deletions leave client.conf as it is.
        /// </summary>
        static void UpdateClientConfigAfterDeletingAccount(
            UserAccount deletedAccount,
            ServerProfile fallbackProfile,
            bool isCloud)
        {
            // A fallback account without profiles lands here too, because FirstOrDefault then
            // gives null.
            if (fallbackProfile == null)
            {
                ConfigurationActions.ClearAuthInfoFromClientConfig();
                return;
            }

            if (deletedAccount.HasClientConfProfile)
                ConfigurationActions.SaveProfileToClientConfig(fallbackProfile);

            // Cloud fallbacks also get a "local" profile if none is stored.
            if (isCloud)
                CreateLocalProfileIfRequired(fallbackProfile);
        }

        /// <summary>
        /// Makes sure userAccount has a persisted profile for server, matched ignoring case. When
        /// none exists, a new one copies the working mode and security config of the account's
        /// first profile and is also appended to the in-memory account; either way the profile is
        /// saved. An empty server, or an account without profiles, does nothing.
        /// </summary>
        public static void SaveServerProfile(
            UserAccount userAccount, string server)
        {
            if (string.IsNullOrEmpty(server))
                return;

            if (userAccount.Profiles.Count == 0)
                return;

            ServerProfile profile = userAccount.Profiles.Find(
                delegate(ServerProfile item)
                {
                    return item.Server.Equals(server, StringComparison.OrdinalIgnoreCase);
                });

            if (profile == null)
            {
                ServerProfile refProfile = userAccount.Profiles[0];

                profile = ProfileManager.CreateProfile(
                        server, refProfile.WorkingMode, refProfile.SecurityConfig);

                userAccount.Profiles.Add(profile);
            }

            ProfilesConfig.SaveProfile(profile);
        }

        static void SetCloudServerToIncompleteProfiles(string cloudServer)
        {
            ServerProfile cloudServerProfile = ProfilesConfig.GetProfileForServer(
                "*@cloud");

            if (cloudServerProfile == null)
                return;

            // The new profile is saved before the old one is deleted, so a throw while saving
            // leaves the existing profile in place.
            ProfilesConfig.SaveProfile(ProfileManager.CreateProfile(
                cloudServer,
                cloudServerProfile.WorkingMode,
                cloudServerProfile.SecurityConfig));

            ProfilesConfig.DeleteProfiles(new List<ServerProfile>() { cloudServerProfile });
        }

        static void SetCloudServerToIncompleteClientConfig(string cloudServer)
        {
            ClientConfigData data = GetClientConfigData();

            // Only a client.conf whose workspace server is "*@cloud", in any letter case, is
            // rewritten. A null or unreadable configuration is left alone.
            if (data == null || data.WorkspaceServer == null
                || !data.WorkspaceServer.Equals("*@cloud", StringComparison.OrdinalIgnoreCase))
                return;

            data.WorkspaceServer = cloudServer;
            ClientConfig.Get().Save(data);
        }

        static void CreateLocalProfileIfRequired(ServerProfile savedProfile)
        {
            ServerProfile localProfile;
            // Returns early when a persistent "local" profile already exists, so an existing one
            // is never overwritten.
            if (ProfilesConfig.TryGetPersistentProfileForServer("local", out localProfile))
                return; //already exists

            localProfile = ConfigurationActions.BuildLocalServerProfile(savedProfile);
            ProfilesConfig.SaveProfile(localProfile);
        }

        // This method doesn't take into account losing the wra client.conf account,
        // but the idea is to remove it right after removing an account
        internal static List<ServerProfile> FindProfilesToDelete(
            UserAccount account,
            List<UserAccount> accounts)
        {
            // Profile names are counted across every account in accounts, including account
            // itself, and any name seen more than once is kept. Example: accounts A {p1, p2} and B
            // {p2}, deleting A, gives p2 twice, so only p1 is returned. The match is on Name
            // alone, compared exactly, not on server or other settings.
            List<ServerProfile> result = new List<ServerProfile>();

            IEnumerable<ServerProfile> profiles =
                accounts.SelectMany(x => x.Profiles);

            IEnumerable<IGrouping<string, ServerProfile>> profilesToReuse = profiles
                .GroupBy(x => x.Name)
                .Where(x => x.Count() > 1);

            List<string> profileNamesInSeveralAccounts = profilesToReuse
                .Select(x => x.Key)
                .ToList();

            foreach (ServerProfile profile in account.Profiles)
            {
                if (profileNamesInSeveralAccounts.Contains(profile.Name))
                    continue; //shared with other account

                result.Add(profile);
            }

            return result;
        }

        static UserAccount AddClientConfProfile(
            List<UserAccount> result,
            ClientConfigData clientConfig,
            UserNameResolver userResolver,
            bool isCloudEdition)
        {
            if (clientConfig == null)
                return null;

            try
            {
                if (clientConfig.WorkspaceServer == "local" & isCloudEdition)
                {
                    ServerProfile localServer = new ServerProfile(
                        "*@cloud",
                        SEIDWorkingModeConverter.GetEnumWorkingMode(clientConfig.WorkingMode),
                        clientConfig.SecurityConfig);
                    AddProfileToList(result, localServer, userResolver);

                    return AddProfileToList(result,
                        BuildWellKnownServerProfile.ForClientConfigData(clientConfig),
                        userResolver);
                }

                if (clientConfig.WorkingMode == null
                    && clientConfig.WorkspaceServer == null
                    && clientConfig.SecurityConfig == null)
                    return null;

                ServerProfile profile = BuildWellKnownServerProfile.ForClientConfigData(clientConfig);

                return AddProfileToList(result, profile, userResolver);
            }
            catch (Exception e)
            {
                mLog.ErrorFormat("Cannot build a UserAccount from client.conf: {0}", e.Message);
                mLog.Debug(e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// A profile that fails to convert is logged and skipped, and the remaining profiles are
        /// still processed.
        /// </summary>
        static void AddProfiles(
            List<UserAccount> result,
            UserNameResolver userResolver,
            List<ServerProfile> profiles)
        {
            if (profiles == null)
                return;

            foreach (ServerProfile profile in profiles)
            {
                try
                {
                    AddProfileToList(result, profile, userResolver);
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat("Cannot build a UserAccount from the server profile {0}: {1}", profile.Name, ex.Message);
                    mLog.Debug(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// In the DVCS edition a local server profile counts as on-premises. In other editions,
        /// local and cloud profiles are both Cloud accounts, and everything else is OnPrem.
        /// </summary>
        static UserAccount.Type GetAccountType(ServerProfile profile)
        {
            if (profile.IsLocalServer() && EditionToken.IsDvcsEdition())
                return UserAccount.Type.OnPrem;

            return profile.IsCloud() || profile.IsLocalServer() ?
                UserAccount.Type.Cloud : UserAccount.Type.OnPrem;
        }

        /// <summary>
        /// Returns the account that now holds profile, either merged into a matching entry of
        /// result or newly appended. If the resolved user name is empty, a fresh account is
        /// returned but never added to result, so such profiles do not appear in Load's list.
        /// </summary>
        static UserAccount AddProfileToList(
            List<UserAccount> result,
            ServerProfile profile,
            UserNameResolver resolver)
        {
            UserAccount account = new UserAccount(
                resolver.GetUserName(profile.WorkingMode, profile.SecurityConfig, profile.Server),
                new List<ServerProfile> { profile },
                GetAccountType(profile));

            if (string.IsNullOrEmpty(account.UserName))
                return account;

            UserAccount alreadyInList = FindAccount(result, account);
            if (alreadyInList != null)
            {
                // The duplicate check uses ServerProfileEqualityComparer: same working mode, same
                // security config, and same server ignoring case.
                if (!alreadyInList.Profiles.Contains(profile, ServerProfileEqualityComparer.Default))
                {
                    alreadyInList.Profiles.Add(profile);
                }
                return alreadyInList;
            }

            result.Add(account);
            return account;
        }

        static UserAccount FindAccount(List<UserAccount> result, UserAccount account)
        {
            foreach (UserAccount alreadyInList in result)
            {
                if (!IsSameAccount(alreadyInList, account))
                    continue;

                return alreadyInList;
            }

            return null;
        }

        /// <summary>
        /// Type and user name must match, and the user name comparison is case-sensitive. Cloud
        /// accounts with the same user merge regardless of server; for example, two cloud profiles
        /// of user u on different organizations become one account with two profiles.
        /// </summary>
        static bool IsSameAccount(UserAccount first, UserAccount second)
        {
            if (first.AccountType != second.AccountType)
                return false;

            if (!first.UserName.Equals(second.UserName))
                return false;

            if (first.AccountType == UserAccount.Type.Cloud)
                return true;

            // Only cloud accounts are concatenated, so if we reach this point, they are on-premises.
            // For server deduplication comparison on-premises are case-insensitive

            return first.Server.Equals(second.Server, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A read failure is logged and turns into null, so loading continues with whatever source
        /// remains.
        /// </summary>
        static ClientConfigData GetClientConfigData()
        {
            try
            {
                return ClientConfig.Get().GetClientConfigData();
            }
            catch (Exception e)
            {
                mLog.ErrorFormat("Cannot get ClientConfigData from client.conf: {0}", e.Message);
                mLog.Debug(e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Same pattern for the persistent profiles; a null result makes AddProfiles a no-op.
        /// </summary>
        static List<ServerProfile> GetServerProfiles()
        {
            try
            {
                return ProfilesConfig.GetPersistentProfiles();
            }
            catch (Exception e)
            {
                mLog.ErrorFormat("Cannot get ServerProfiles: {0}", e.Message);
                mLog.Debug(e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Shared by the loading helpers above to log conversion and read failures.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("LoadAccounts");

        /// <summary>
        /// Null accounts sort first. Non-null ones are ordered by AccountType value, then user
        /// name, then server, then profile count, then the servers of profiles at matching
        /// positions. For example, of two otherwise equal accounts, the one with one profile sorts
        /// before the one with two.
        /// </summary>
        class UserAccountComparer : IComparer<UserAccount>
        {
            int IComparer<UserAccount>.Compare(UserAccount x, UserAccount y)
            {
                if (x == null && y == null)
                    return 0;

                if (x == null)
                    return -1;

                if (y == null)
                    return 1;

                int accountTypeResult = x.AccountType.CompareTo(y.AccountType);
                if (accountTypeResult != 0)
                    return accountTypeResult;

                int usernameResult = x.UserName.CompareTo(y.UserName);
                if (usernameResult != 0)
                    return usernameResult;

                int serverResult = x.Server.CompareTo(y.Server);
                if (serverResult != 0)
                    return serverResult;

                return CompareProfiles(x.Profiles, y.Profiles);
            }

            int CompareProfiles(List<ServerProfile> xProfiles, List<ServerProfile> yProfiles)
            {
                // A null profile list on either side counts as equal.
                if (xProfiles == null || yProfiles == null)
                    return 0;

                if (xProfiles.Count != yProfiles.Count)
                    return xProfiles.Count.CompareTo(yProfiles.Count);

                for (int i = 0; i < xProfiles.Count; i++)
                {
                    int serverResult = xProfiles[i].Server.CompareTo(yProfiles[i].Server);
                    if (serverResult != 0)
                        return serverResult;
                }

                return 0;
            }
        }

        /// <summary>
        /// The hash uses only the server, ignoring case. This stays consistent with Equals, because
        /// equal profiles always have servers that are equal ignoring case.
        /// </summary>
        class ServerProfileEqualityComparer : IEqualityComparer<ServerProfile>
        {
            internal static readonly ServerProfileEqualityComparer Default = new ServerProfileEqualityComparer();

            public bool Equals(ServerProfile x, ServerProfile y)
            {
                if (ReferenceEquals(x, y))
                    return true; // it handles the case of both being null

                if (x == null || y == null)
                    return false;

                return x.WorkingMode == y.WorkingMode
                       && x.SecurityConfig == y.SecurityConfig
                       && x.Server.Equals(y.Server, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode([DisallowNull] ServerProfile obj)
            {
                return obj.Server.GetHashCode(StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
