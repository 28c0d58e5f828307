// Stand-in for Permission of the client core (Codice.CM.Common): what one ACL entry grants, denies and overrides.
using System;

namespace Codice.CM.Common
{
    public class Permission : ICloneable
    {
        public Permissions Granted;
        public Permissions Denied;
        public Permissions OverrideGranted;
        public Permissions OverrideDenied;

        public void AddGranted(Permissions perm)
        {
            Granted |= perm;
        }

        public void RemoveGranted(Permissions perm)
        {
            Granted &= ~perm;
        }

        public void AddDenied(Permissions perm)
        {
            Denied |= perm;
        }

        public void RemoveDenied(Permissions perm)
        {
            Denied &= ~perm;
        }

        public void AddOverrideGranted(Permissions perm)
        {
            OverrideGranted |= perm;
        }

        public void RemoveOverrideGranted(Permissions perm)
        {
            OverrideGranted &= ~perm;
        }

        public void AddOverrideDenied(Permissions perm)
        {
            OverrideDenied |= perm;
        }

        public void RemoveOverrideDenied(Permissions perm)
        {
            OverrideDenied &= ~perm;
        }

        public bool AreGranted(Permissions perm)
        {
            return (Granted & perm) == perm;
        }

        public bool AreDenied(Permissions perm)
        {
            return (Denied & perm) == perm;
        }

        public bool AreOverrideGranted(Permissions perm)
        {
            return (OverrideGranted & perm) == perm;
        }

        public bool AreOverrideDenied(Permissions perm)
        {
            return (OverrideDenied & perm) == perm;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
