/*
 * Holds the inputs for one git sync: the target repository, the hash algorithm, the git URL and
 * the credentials. All fields are readonly except Result, which the constructor sets to false.
 */
using Codice.CM.Common;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Replication.GitSync
{
    public struct GitSyncData
    {
        /// <summary>
        /// Because this is a struct, assigning Result on a copy does not change the caller's value.
        /// </summary>
        public bool Result;
        public readonly RepositoryInfo RepositoryInfo;
        public readonly HashAlgorithmType HashAlgorithmType;
        public readonly string GitUrl;
        public readonly string UserName;
        public readonly string Password;

        public GitSyncData(
            RepositoryInfo repositoryInfo,
            HashAlgorithmType hashAlgorithmType,
            string gitUrl,
            string userName,
            string password)
        {
            Result = false;
            RepositoryInfo = repositoryInfo;
            HashAlgorithmType = hashAlgorithmType;
            GitUrl = gitUrl;
            UserName = userName;
            Password = password;
        }
    }
}
