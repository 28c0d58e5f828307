/*
 * Holds one permission's display text together with the state of its grant and deny checkboxes and
 * their override boxes. Permission, Name and Description are fixed by the constructor. The six
 * flags can be changed afterwards, as PermissionCheckBoxes.SetPairStatus does.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Security
{
    public class PermissionData
    {
        /// <summary>
        /// Arguments are stored as given, with no checks. Unlike SetPairStatus, the constructor
        /// does not derive the enabled flags from the inherited or override flags.
        /// </summary>
        public PermissionData(Permissions permission,
            string name,
            string description,
            bool bGrantedChecked,
            bool bDeniedChecked,
            bool bGrantedEnabled,
            bool bDeniedEnabled,
            bool bOverrideGrantedChecked,
            bool bOverrideDeniedChecked)
        {
            mPermission = permission;
            mName = name;
            mDescription = description;
            mbGrantedChecked = bGrantedChecked;
            mbDeniedChecked = bDeniedChecked;
            mbGrantedEnabled = bGrantedEnabled;
            mbDeniedEnabled = bDeniedEnabled;
            mbOverrideGrantedChecked = bOverrideGrantedChecked;
            mbOverrideDeniedChecked = bOverrideDeniedChecked;
        }

        public Permissions Permission
        {
            get { return mPermission; }
        }

        public string Name
        {
            get { return mName; }
        }

        public string Description
        {
            get { return mDescription; }
        }

        public bool GrantedChecked
        {
            get { return mbGrantedChecked; }
            set { mbGrantedChecked = value; }
        }

        public bool DeniedChecked
        {
            get { return mbDeniedChecked; }
            set { mbDeniedChecked = value; }
        }

        /// <summary>
        /// Whether the grant checkbox can be edited. SetPairStatus sets this to true unless the
        /// grant is inherited without being overridden.
        /// </summary>
        public bool GrantedEnabled
        {
            get { return mbGrantedEnabled; }
            set { mbGrantedEnabled = value; }
        }

        public bool DeniedEnabled
        {
            get { return mbDeniedEnabled; }
            set { mbDeniedEnabled = value; }
        }

        /// <summary>
        /// Checked state of the override box for the grant column, kept separate from
        /// GrantedChecked.
        /// </summary>
        public bool OverrideGrantedChecked
        {
            get { return mbOverrideGrantedChecked; }
            set { mbOverrideGrantedChecked = value; }
        }

        public bool OverrideDeniedChecked
        {
            get { return mbOverrideDeniedChecked; }
            set { mbOverrideDeniedChecked = value; }
        }

        Permissions mPermission;
        string mName;
        string mDescription;
        bool mbGrantedChecked;
        bool mbDeniedChecked;
        bool mbGrantedEnabled;
        bool mbDeniedEnabled;
        bool mbOverrideGrantedChecked;
        bool mbOverrideDeniedChecked;
    }
}
