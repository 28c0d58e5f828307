// Stand-in for SEIDConsts of the client core (Codice.CM.Common): the special users and groups of the ACLs.
namespace Codice.CM.Common
{
    public static class SEIDConsts
    {
        public const string EVERYBODY_SEID_NAME = "ALL USERS";
        public const string OWNER_SEID_NAME = "OWNER";

        public static readonly SEID EVERYBODY_SEID = new SEID(EVERYBODY_SEID_NAME);
        public static readonly SEID OWNER_SEID = new SEID(OWNER_SEID_NAME);
    }
}
