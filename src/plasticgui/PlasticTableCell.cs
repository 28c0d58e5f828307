/*
 * Describes one table cell as immutable text plus an image, style and color choice that a renderer
 * turns into visuals. The shorter constructors chain to the full one, filling in no image, Normal
 * style and Default color.
 */
namespace PlasticGui
{
    public class PlasticTableCell
    {
        public enum ImageType
        {
            None,
            Repository,
            DeletedRepository,
            User,
            Group,
            Owner
        }

        public enum StyleType
        {
            Normal,
            Bold,
            Resaltado
        }

        public enum ColorType
        {
            Default,
            Disabled
        }

        public readonly string Text;
        public readonly ImageType Image;
        public readonly StyleType Style;
        public readonly ColorType Color;

        /// <summary>
        /// Plain text cell: ImageType.None, StyleType.Normal, and through the next constructor
        /// ColorType.Default.
        /// </summary>
        public PlasticTableCell(string text)
            : this(text, ImageType.None, StyleType.Normal)
        {
        }

        /// <summary>
        /// Only the color is defaulted here, to ColorType.Default.
        /// </summary>
        public PlasticTableCell(string text, ImageType image, StyleType style)
            : this(text, image, style, ColorType.Default)
        {
        }

        public PlasticTableCell(string text, ImageType image, StyleType style, ColorType color)
        {
            Text = text;
            Image = image;
            Style = style;
            Color = color;
        }
    }
}
