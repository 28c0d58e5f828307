using System;

namespace PlasticGui
{
    public static class ViewTypeParser
    {
        public static bool TryParse(string value, out ViewType viewType)
        {
            viewType = ViewType.None;

            if (string.IsNullOrEmpty(value) || !char.IsLetter(value[0]))
                return false;

            if (!Enum.TryParse(value, true, out viewType) &&
                !Enum.TryParse(value + "View", true, out viewType))
                return false;

            return viewType != ViewType.None;
        }
    }
}
