/*
 * Extension methods that classify a LicenseData and work out how close it is to expiring. The
 * license type comes from the client name prefix: built-in trial, extended trial, or anything
 * else, which counts as commercial. The Unlimited license type overrides all date checks. Built-in
 * trials expire at GenerationDate plus NumberOfDays, and other licenses at ExpirationDate. The day
 * count shown to users is clamped to zero.
 */
using System;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.License
{
    public static class LicenseDataExtensions
    {
        public static int GetRemainingDaysForUser(this LicenseData data)
        {
            int remainingDays = GetRemainingDays(data);

            // An expired license shows 0 days instead of a negative count, so IsExpiringSoon and
            // IsExpiringTomorrow stay true after expiry.
            return remainingDays >= 0 ? remainingDays : 0;
        }

        public static bool IsBuiltinTrialLicense(this LicenseData data)
        {
            return data.ClientName.StartsWith(BUILTIN_TRIAL_CLIENT_NAME);
        }

        public static bool IsExtendedTrialLicense(this LicenseData data)
        {
            return data.ClientName.StartsWith(EXTENDED_TRIAL_CLIENT_NAME);
        }

        public static bool IsExpired(this LicenseData data)
        {
            if (IsUnlimitedLicense(data))
                return false;

            // TimeSpan.Days truncates toward zero, so a license 10 hours past its expiration gives
            // 0 and is not yet expired; only a full day past gives -1.
            if (IsCommercialLicense(data))
                return GetRemainingDays(data) <= -1;

            if (IsBuiltinTrialLicense(data))
                return DateTime.Now > data.GenerationDate.AddDays(data.NumberOfDays);

            return DateTime.Now > data.ExpirationDate;
        }

        public static bool IsExpiringSoon(this LicenseData data)
        {
            return GetRemainingDaysForUser(data) <= EXPIRING_SOON_REMAINING_DAYS;
        }

        public static bool IsExpiringTomorrow(this LicenseData data)
        {
            return GetRemainingDaysForUser(data) <= 1;
        }

        /// <summary>
        /// Unlimited licenses also count as commercial here, since only the two trial prefixes are
        /// excluded.
        /// </summary>
        public static bool IsCommercialLicense(this LicenseData data)
        {
            return !IsBuiltinTrialLicense(data) &&
                !IsExtendedTrialLicense(data);
        }

        static int GetRemainingDays(this LicenseData data)
        {
            if (IsUnlimitedLicense(data))
                return int.MaxValue;

            // Example: an expiration 3 days and 5 hours away gives 3.
            return (GetExpirationDate(data) - DateTime.Now).Days;
        }

        static bool IsUnlimitedLicense(this LicenseData data)
        {
            return data.LicenseType == EnumLicenseType.Unlimited;
        }

        static DateTime GetExpirationDate(this LicenseData data)
        {
            if (IsUnlimitedLicense(data))
                return DateTime.MaxValue;

            if (IsBuiltinTrialLicense(data))
                return data.GenerationDate.AddDays(data.NumberOfDays);

            return data.ExpirationDate;
        }

        const int EXPIRING_SOON_REMAINING_DAYS = 15;
        const string BUILTIN_TRIAL_CLIENT_NAME = "Plastic SCM trial";
        const string EXTENDED_TRIAL_CLIENT_NAME = "Plastic SCM extended trial";
    }
}
