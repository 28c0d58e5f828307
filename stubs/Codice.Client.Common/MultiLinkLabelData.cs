// Stand-in for MultiLinkLabelData of the client core (Codice.Client.Common): the text (and optional link) of a dialog's check box.
using System;

namespace Codice.Client.Common
{
    public class MultiLinkLabelData
    {
        public readonly string Text;
        public readonly string LinkText;
        public readonly Action LinkAction;

        public MultiLinkLabelData(string text)
        {
            Text = text;
        }

        public MultiLinkLabelData(string text, string linkText, Action linkAction)
        {
            Text = text;
            LinkText = linkText;
            LinkAction = linkAction;
        }

        public MultiLinkLabelData(string text, string linkText, string linkUrl)
        {
            Text = text;
            LinkText = linkText;
            LinkUrl = linkUrl;
        }

        public readonly string LinkUrl;
    }
}
