/*
 * Describes a table column by name, width and one or more render modes; the single-mode
 * constructor wraps its mode in a one-element array.
 */
namespace PlasticGui
{
    public class PlasticTableColumn
    {
        public enum Type
        {
            String,
            Date,
            Number,
            RepositoryName,
            SecurityMember,
            ConfigurationItem,
            ConfigurationStatus
        }

        public enum Render
        {
            Text,
            IconAndText
        }

        public readonly string Name;
        public readonly int Width;
        /// <summary>
        /// The array is stored as passed, so a caller that keeps the same array and changes it
        /// later changes this column's renders too.
        /// </summary>
        public readonly Render[] Renders;

        public PlasticTableColumn(string name, int width, Render render)
            : this(name, width, new Render[] { render })
        {
        }

        public PlasticTableColumn(string name, int width, Render[] renders)
        {
            Name = name;
            Width = width;
            Renders = renders;
        }
    }
}
