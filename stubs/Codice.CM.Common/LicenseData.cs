// Stand-in for LicenseData of the client core (Codice.CM.Common): the licence a server holds.
using System;

namespace Codice.CM.Common
{
    public class LicenseData
    {
        public string ClientName = string.Empty;
        public DateTime GenerationDate;
        public DateTime ExpirationDate;
        public int NumberOfDays;
        public EnumLicenseType LicenseType;
        public EnumLicenseEdition Edition;
    }
}
