/*
 * Layout rules for the profile form built by ProfileUIBuilder. They decide vertical layout from a
 * Size, and padding from the kinds of the neighbouring entries and the label size.
 */
using System.Collections.Generic;

using WebAdmin.WebApi.Controllers.ConfigUi;
using static WebAdmin.WebApi.Controllers.ConfigUi.Texts;

namespace PlasticGui.Profile
{
    public static class ProfileUILayout
    {
        public static bool IsVerticalLayout(Size size)
        {
            return size == Size.Big;
        }

        /// <summary>
        /// A checkbox followed by another checkbox gets no padding. Otherwise, a label that is not
        /// Big always gets padding. A Big label gets it only when it is the last entry or the next
        /// entry is a Group.
        /// </summary>
        public static bool ShouldAddPadding(
            List<object> uiTemplateEntries, int index, Size labelSize)
        {
            if (IsIntoCheckboxGroup(uiTemplateEntries, index))
                return false;

            if (!(labelSize == Size.Big))
                return true;

            if (uiTemplateEntries.Count - 1 == index)
                return true;

            return uiTemplateEntries[index + 1] is Group;
        }

        static bool IsIntoCheckboxGroup(List<object> uiTemplateEntries, int index)
        {
            if (!IsCheckbox(uiTemplateEntries[index]))
                return false;

            if (uiTemplateEntries.Count - 1 == index)
                return false;

            return IsCheckbox(uiTemplateEntries[index + 1]);
        }

        static bool IsCheckbox(object uiTemplateEntry)
        {
            if (!(uiTemplateEntry is Input))
                return false;

            return ((Input)uiTemplateEntry).InputType == Input.Type.Bool;
        }
    }
}
