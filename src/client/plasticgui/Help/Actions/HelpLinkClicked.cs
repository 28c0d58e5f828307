/*
 * Handles a clicked help link of the form type:content. Process splits the link, then, depending
 * on the type, runs a registered HelpAction, shows a HelpEntry in the help panel or opens a
 * browser.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Utils;

namespace PlasticGui.Help.Actions
{
    public static class HelpLinkClicked
    {
        public static bool Process(
            string link,
            Dictionary<HelpAction, Action> actions,
            ShowHelp.IHelpPanel helpPanel)
        {
            HelpLink.LinkType type;
            string content;
            // Only a malformed link returns false. An unknown action or help entry still returns
            // true, after doing nothing or showing an error.
            if (!HelpLinkData.TryGet(link, out type, out content))
                return false;

            switch (type)
            {
                case HelpLink.LinkType.Action:
                    ExecuteAction(content, actions);
                    break;
                case HelpLink.LinkType.Help:
                    ShowHelp(content, helpPanel);
                    break;
                case HelpLink.LinkType.Link:
                    OpenBrowser.TryOpen(content);
                    break;
            }
            return true;
        }

        public static Dictionary<HelpAction, Action> GetViewActions(
            Dictionary<ViewType, Dictionary<HelpAction, Action>> actions,
            ViewType view)
        {
            Dictionary<HelpAction, Action> result;
            // A view without registered actions gets an empty dictionary, so Process can look up
            // actions without a null check.
            return actions.TryGetValue(view, out result) ?
                result : new Dictionary<HelpAction, Action>();
        }

        static void ExecuteAction(
            string actionText, Dictionary<HelpAction, Action> actions)
        {
            HelpAction action;
            // Action names parse without regard to case. Text that names no HelpAction is ignored
            // silently, while a known action with no handler for this view shows an error.
            if (!Enum.TryParse(actionText, true, out action))
                return;

            Action currentAction;
            if (!actions.TryGetValue(action, out currentAction))
            {
                GuiMessage.ShowError(
                    PlasticLocalization.GetString(PlasticLocalization.Name.HelpActionNotFound));
                return;
            }

            currentAction.Invoke();
        }

        static void ShowHelp(string helpText, ShowHelp.IHelpPanel helpPanel)
        {
            HelpEntry entry;
            if (!Enum.TryParse(helpText, true, out entry))
                return;

            helpPanel.UpdateHelp(entry);
        }

        static class HelpLinkData
        {
            internal static bool TryGet(string link, out HelpLink.LinkType type, out string content)
            {
                type = HelpLink.LinkType.Link;
                content = string.Empty;

                // Splits at the first colon only, so the content may itself contain colons.
                // Example: "action:foo:bar" gives the type text "action" and the content
                // "foo:bar".
                int separatorIndex = link.IndexOf(':');
                if (separatorIndex == -1)
                    return false;

                if (!Enum.TryParse(link.Substring(0, separatorIndex), true, out type))
                    return false;

                content = link.Substring(separatorIndex + 1);

                return true;
            }
        }
    }
}
