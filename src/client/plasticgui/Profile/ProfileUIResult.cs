/*
 * Converts the UI element tree back into result objects in the same order, recursing through each
 * group by its Name and UIElements.
 */
using System.Collections.Generic;

using WebAdmin.WebApi.Controllers.ConfigUi;

namespace PlasticGui.Profile
{
    public static class ProfileUIResult
    {
        public static List<object> Build(List<object> uiTemplateEntries)
        {
            List<object> result = new List<object>(uiTemplateEntries.Count);

            // An entry that is not an input, combobox or group is dropped, so the result can be
            // shorter than the input list. The initial capacity is only a size hint.
            foreach (object uiTemplateEntry in uiTemplateEntries)
            {
                if (ConfigUIResult.IsInput(uiTemplateEntry))
                {
                    result.Add(ConfigUIResult.BuildInputResult(uiTemplateEntry));
                    continue;
                }

                if (ConfigUIResult.IsCombobox(uiTemplateEntry))
                {
                    result.Add(ConfigUIResult.BuildComboboxResult(uiTemplateEntry));
                    continue;
                }

                if (ConfigUIResult.IsGroup(uiTemplateEntry))
                {
                    Group group = (Group)uiTemplateEntry;
                    result.Add(ConfigUIResult.BuildGroupResult(
                        group.Name, Build(group.UIElements)));
                    continue;
                }
            }

            return result;
        }
    }
}
