/*
 * Maps a project id to one of six fixed icon colors, chosen from the id's last character, so an id
 * always gets the same color.
 */
using CodiceApp;

namespace PlasticGui.WorkspaceWindow.Home
{
    public static class ProjectIconColor
    {
        public static ColorRGB FromProjectId(string projectId)
        {
            if (string.IsNullOrEmpty(projectId))
                return mColors[0];

            // The char's code is used as a number: an id ending in '7' gives 55, and 55 % 6 = 1
            // selects the second color.
            int numeric = projectId[projectId.Length - 1];
            int pos = numeric % mColors.Length;

            return mColors[pos];
        }

        static readonly ColorRGB[] mColors = new[]
        {
            new ColorRGB(0.914f, 0.239f, 0.51f, 1f),
            new ColorRGB(0.969f, 0.388f, 0f, 1f),
            new ColorRGB(1f, 0.651f, 0f, 1f),
            new ColorRGB(0.071f, 0.647f, 0.58f, 1f),
            new ColorRGB(0.243f, 0.388f, 0.867f, 1f),
            new ColorRGB(0.431f, 0.337f, 0.812f, 1f)
        };
    }
}
