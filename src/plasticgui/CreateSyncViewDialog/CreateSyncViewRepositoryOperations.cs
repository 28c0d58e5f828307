/*
 * Repository operations for the sync view dialog. Each takes a full repository spec string, parses
 * it into server and name with a spec generator, and then calls the Plastic API or the name
 * validator. RepositoryExists is the IRepositoryChecker check that the dialog's user assistant
 * relies on.
 */
using Codice.CM.Common;

namespace PlasticGui.CreateSyncViewDialog
{
    public class CreateSyncViewRepositoryOperations : IRepositoryChecker
    {
        public CreateSyncViewRepositoryOperations()
        {
            mSpecGenerator = new Codice.Client.Common.SpecGenerator();
        }

        /// <summary>
        /// Creates the repository named in the spec on the server named in the spec.
        /// </summary>
        public void CreateRepository(string repositorySpec)
        {
            RepositorySpec repSpec = mSpecGenerator.GenRepositorySpec(
                false, repositorySpec, Codice.Client.Common.CmConnection.Get().UnityOrgResolver);

            Plastic.API.CreateRepository(repSpec.Server, repSpec.Name);
        }

        public bool RepositoryExists(string repositorySpec)
        {
            RepositorySpec repSpec = mSpecGenerator.GenRepositorySpec(
                false, repositorySpec, Codice.Client.Common.CmConnection.Get().UnityOrgResolver);

            return Plastic.API.CheckRepositoryExists(repSpec.Server, repSpec.Name);
        }

        internal bool CheckRepositoryName(string repositorySpec, out string errorMessage)
        {
            // An empty spec is rejected with a message asking for one, before parsing is
            // attempted.
            if (string.IsNullOrEmpty(repositorySpec))
            {
                errorMessage = PlasticLocalization.GetString(
                    PlasticLocalization.Name.NewSyncViewEnterRepositorySpec);
                return false;
            }

            RepositorySpec repSpec = mSpecGenerator.GenRepositorySpec(
                false, repositorySpec, Codice.Client.Common.CmConnection.Get().UnityOrgResolver);

            // Only the name part of the parsed spec is validated; errorMessage is set by the
            // validator.
            return InputValidator.IsValidRepositoryName(repSpec.Name, out errorMessage);
        }

        Codice.Client.Common.SpecGenerator mSpecGenerator;
    }
}
