/*
 * The test class itself acts as the user and group dialog. LoadSecurityMembers is run against a
 * test server and hands the loaded members to FillUsers, which keeps them. The test sorts them
 * with the table's own name-column comparer. It then expects the members in the order everybody,
 * owner, current user, rendered with group, owner and user images.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using PlasticGui.Tests.Home;
using PlasticGui.WorkspaceWindow.Security;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("PlasticAPI")]
    public class SecurityTablesTests : SelectUserGroupDialogOperations.ISelectUserGroupDialog
    {
        [Fact]
        public void SecurityMembersTableListsAllUsersAndTheOwnerFirstWithTheirOwnImages()
        {
            using (HomeTestEnvironment env = new HomeTestEnvironment())
            {
                SelectUserGroupDialogOperations.LoadSecurityMembers(env.Server, null,
                    EnumSecurityMembers.All, string.Empty, true, false, new RecordingProgressControls(), this);

                string nameColumn = PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn);
                // The comparers are keyed by the localized column header, so the Name column's
                // comparer is found by its header text.
                mUsers.Sort(SecurityMembersTableDefinition.BuildColumnComparers()[nameColumn]);

                Assert.Equal(new[] { SEIDConsts.EVERYBODY_SEID_NAME, SEIDConsts.OWNER_SEID_NAME, Environment.UserName },
                    mUsers.ConvertAll(m => m.Name));

                // The render function takes a column header, a row index and the member list, and
                // returns that cell.
                Func<string, int, IList<SecurityMember>, PlasticTableCell> render =
                    SecurityMembersTableDefinition.BuildCellRenderFunction();
                Assert.Equal(
                    new[] { PlasticTableCell.ImageType.Group, PlasticTableCell.ImageType.Owner, PlasticTableCell.ImageType.User },
                    new[] { render(nameColumn, 0, mUsers).Image, render(nameColumn, 1, mUsers).Image, render(nameColumn, 2, mUsers).Image });
            }
        }

        /// <summary>
        /// Called by LoadSecurityMembers with the loaded members; mUsers stays null until then.
        /// </summary>
        void SelectUserGroupDialogOperations.ISelectUserGroupDialog.FillUsers(List<SecurityMember> users)
        {
            mUsers = users;
        }

        /// <summary>
        /// Left empty because the test checks only the members that are loaded.
        /// </summary>
        void SelectUserGroupDialogOperations.ISelectUserGroupDialog.SetShouldFilterOnServer()
        {
        }

        List<SecurityMember> mUsers;
    }
}
