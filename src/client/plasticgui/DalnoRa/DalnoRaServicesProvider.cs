/*
 * Holds one process-wide pair of auth and access API providers, created by Initialize from a token
 * provider and read through static getters that return null until then. Initialize replaces any
 * earlier instance, and a null token provider leaves the current state untouched. Test hooks can
 * clear the instance or swap either provider, but a swap only takes effect once an instance
 * exists.
 */
using PlasticGui.DalnoRa.Access;
using PlasticGui.DalnoRa.Auth;

namespace PlasticGui.DalnoRa
{
    public class DalnoRaServicesProvider
    {
        static DalnoRaServicesProvider mInstance;

        private DalnoRaServicesProvider(
            IDalnoRaTokenProvider tokenProvider
        )
        {
            mAuthApiProvider = new AuthApiProvider();
            mAccessApiProvider = new AccessApiProvider(tokenProvider);
        }

        /// <summary>
        /// Each call with a non-null provider builds fresh AuthApiProvider and AccessApiProvider
        /// objects, discarding earlier ones, including any test replacements.
        /// </summary>
        public static void Initialize(
            IDalnoRaTokenProvider tokenProvider
        )
        {
            if (tokenProvider == null) return;
            mInstance = new DalnoRaServicesProvider(tokenProvider);
        }

        public static bool IsInitialized()
        {
            return mInstance != null;
        }

        /// <summary>
        /// Null before a successful Initialize or after ResetProviderForTesting.
        /// </summary>
        public static IAccessApiProvider GetAccessApi()
        {
            return mInstance?.mAccessApiProvider;
        }

        public static IAuthApiProvider GetAuthApi()
        {
            return mInstance?.mAuthApiProvider;
        }

        public static void ResetProviderForTesting()
        {
            mInstance = null;
        }

        public static void SetAuthApiForTesting(IAuthApiProvider authApiProvider)
        {
            if (mInstance == null) return;
            mInstance.mAuthApiProvider = authApiProvider;
        }

        public static void SetAccessApiForTesting(IAccessApiProvider accessApiProvider)
        {
            if (mInstance == null) return;
            mInstance.mAccessApiProvider = accessApiProvider;
        }

        IAuthApiProvider mAuthApiProvider;
        IAccessApiProvider mAccessApiProvider;
    }
}
