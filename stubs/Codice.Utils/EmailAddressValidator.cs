// Stand-in for the product's client core (Codice.Utils): e-mail address syntax check.
using System.Net.Mail;

namespace Codice.Utils
{
    public static class EmailAddressValidator
    {
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            MailAddress address;
            return MailAddress.TryCreate(email, out address) && address.Address == email.Trim();
        }
    }
}
