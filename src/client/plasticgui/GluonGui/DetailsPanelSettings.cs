/*
 * Reads and writes the details panel layout in a named section of a configuration file. The layout
 * is whether the panel is open, its width, and the height values of its preview, properties,
 * history and comments panels. The reader fills each missing key with its default. The writer sets
 * all six keys and then saves the file.
 */
using Codice.Utils;

namespace GluonGui.WorkspaceWindow.Views.Details
{
    public class DetailsPanelSettings
    {
        /// <summary>
        /// Immutable snapshot of the layout that is passed between the reader, the writer and the
        /// caller.
        /// </summary>
        public class Data
        {
            public readonly bool IsOpened;
            public readonly double Width;
            public readonly PanelsHeightPercent PanelsHeight;

            public Data(
                bool isOpened,
                double width,
                PanelsHeightPercent panelsHeight)
            {
                IsOpened = isOpened;
                Width = width;
                PanelsHeight = panelsHeight;
            }

            /// <summary>
            /// Plain doubles, with no range check or normalisation applied here.
            /// </summary>
            public class PanelsHeightPercent
            {
                public readonly double PreviewImageHeightPercent;
                public readonly double PropertiesHeightPercent;
                public readonly double HistoryHeightPercent;
                public readonly double CommentsHeightPercent;

                public PanelsHeightPercent(
                    double previewImageHeightPercent,
                    double propertiesHeightPercent,
                    double historyHeightPercent,
                    double commentsHeightPercent)
                {
                    PreviewImageHeightPercent = previewImageHeightPercent;
                    PropertiesHeightPercent = propertiesHeightPercent;
                    HistoryHeightPercent = historyHeightPercent;
                    CommentsHeightPercent = commentsHeightPercent;
                }
            }
        }

        /// <summary>
        /// Each key falls back to its own default independently. Example: a section holding only a
        /// width of 800 yields opened true, width 800, and heights 1.0, 1.0, 1.0 and 0.4.
        /// </summary>
        public static Data GetDetailsPanelSettings(string configFile, string viewName)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(
                configFile, viewName);

            return new Data(
                section.GetBool(IS_OPENED_SETTING, IS_OPENED_DEFAULT),
                section.GetDouble(WIDTH_SETTING, WIDTH_DEFAULT),
                new Data.PanelsHeightPercent(section.GetDouble(
                        PREVIEW_IMAGE_HEIGHT_PERCENT_SETTING,
                        PREVIEW_IMAGE_HEIGHT_PERCENT_DEFAULT),
                    section.GetDouble(PROPERTIES_HEIGHT_PERCENT_SETTING,
                        PROPERTIES_HEIGHT_PERCENT_DEFAULT),
                    section.GetDouble(HISTORY__HEIGHT_PERCENT_SETTING,
                        HISTORY_HEIGHT_PERCENT_DEFAULT),
                    section.GetDouble(COMMENTS_HEIGHT_PERCENT_SETTING,
                        COMMENTS_HEIGHT_PERCENT_DEFAULT)));
        }

        /// <summary>
        /// Both data and its PanelsHeight must be non-null, since every field is read. Nothing is
        /// persisted until ConfigurationManager.Save runs at the end.
        /// </summary>
        public static void SaveDetailsPanelSettings(string configFile, string viewName, Data data)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(
                configFile, viewName);

            section.SetBool(IS_OPENED_SETTING, data.IsOpened);
            section.SetDouble(WIDTH_SETTING, data.Width);
            section.SetDouble(
                PREVIEW_IMAGE_HEIGHT_PERCENT_SETTING,
                data.PanelsHeight.PreviewImageHeightPercent);
            section.SetDouble(
                PROPERTIES_HEIGHT_PERCENT_SETTING,
                data.PanelsHeight.PropertiesHeightPercent);
            section.SetDouble(
                HISTORY__HEIGHT_PERCENT_SETTING,
                data.PanelsHeight.HistoryHeightPercent);
            section.SetDouble(
                COMMENTS_HEIGHT_PERCENT_SETTING,
                data.PanelsHeight.CommentsHeightPercent);

            ConfigurationManager.Save(configFile);
        }

        /// <summary>
        /// Defaults apply only when reading; the writer always stores the caller's values.
        /// </summary>
        const bool IS_OPENED_DEFAULT = true;

        const double WIDTH_DEFAULT = 600;
        const double PREVIEW_IMAGE_HEIGHT_PERCENT_DEFAULT = 1.0;
        const double PROPERTIES_HEIGHT_PERCENT_DEFAULT = 1.0;
        const double HISTORY_HEIGHT_PERCENT_DEFAULT = 1.0;
        const double COMMENTS_HEIGHT_PERCENT_DEFAULT = 0.4;

        /// <summary>
        /// The reader and the writer share these keys, so renaming one loses previously stored
        /// values.
        /// </summary>
        const string IS_OPENED_SETTING = "detailspanel.isopened";
        const string WIDTH_SETTING = "detailspanel.width";
        const string PREVIEW_IMAGE_HEIGHT_PERCENT_SETTING =
            "detailspanel.previewimageheightpercent";
        const string PROPERTIES_HEIGHT_PERCENT_SETTING =
            "detailspanel.propertiesheightpercent";
        const string HISTORY__HEIGHT_PERCENT_SETTING =
            "detailspanel.historyheightpercent";
        const string COMMENTS_HEIGHT_PERCENT_SETTING =
            "detailspanel.commentsheightpercent";
    }
}
