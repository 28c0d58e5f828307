// Stand-in for CmSecurityAclException of the client core (Codice.CM.Common): a permission the user lacks.
namespace Codice.CM.Common
{
    public class CmSecurityAclException : CmException
    {
        public readonly string Permissions;

        public CmSecurityAclException(string message, string permissions) : base(message, new object[0])
        {
            Permissions = permissions;
        }
    }
}
