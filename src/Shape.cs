/*
 * Shape holds one drawn figure's endpoints, pen, fill, point list, arrow flag and text, and
 * ShapeType names its kinds. For System.Text.Json the Font is skipped and written as family, size
 * and style, and colors are written as HTML color strings, so a shape can be saved and read back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Timers;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace aip6
{
    public class Shape
    {
        public Point Start { get; set; }
        public Point End { get; set; }
        public Color Color { get; set; }
        public int Thickness { get; set; }
        public DashStyle Style { get; set; }
        public ShapeType Type { get; set; }

        /// <summary>
        /// A null value means no fill; FillColorHex writes it as an empty string and reads an empty
        /// string back as null.
        /// </summary>
        public Color? FillColor { get; set; }

        public Color? FillGradientColor { get; set; }

        public List<Point> Points { get; set; }
        public bool IsArrow { get; set; }
        public string Text { get; set; }

        [JsonIgnore]
        public Font Font { get; set; } = new Font("Arial", 12);

        /// <summary>
        /// These properties are written to JSON in place of the ignored Font. Each setter rebuilds
        /// Font with the other two kept, so a load or an undo snapshot reads the font back.
        /// </summary>
        public string FontFamilyName
        {
            get => Font?.FontFamily.Name;
            set => Font = new Font(value, FontSize, FontStyle);
        }
        public float FontSize
        {
            // With no Font these getters fall back to 12 and Regular, so the first setter to run
            // still builds a Font.
            get => Font?.Size ?? 12;
            set => Font = new Font(FontFamilyName, value, FontStyle);
        }
        public FontStyle FontStyle
        {
            get => Font?.Style ?? FontStyle.Regular;
            set => Font = new Font(FontFamilyName, FontSize, value);
        }

        public void RestoreFont()
        {
            if (Font == null && !string.IsNullOrEmpty(FontFamilyName))
            {
                Font = new Font(FontFamilyName, FontSize, FontStyle);
            }
        }

        public string ColorHex
        {
            // ColorTranslator.ToHtml gives a name or #RRGGBB with no alpha, so a translucent color
            // reads back opaque.
            get { return ColorTranslator.ToHtml(Color); }
            set { Color = ColorTranslator.FromHtml(value); }
        }

        public string FillColorHex
        {
            get { return FillColor.HasValue ? ColorTranslator.ToHtml(FillColor.Value) : string.Empty; }
            // An empty or null string clears the fill, e.g. null writes "" and "" reads back null;
            // any other text must parse as an HTML color.
            set { if (!string.IsNullOrEmpty(value)) FillColor = ColorTranslator.FromHtml(value); else FillColor = null; }
        }

        public string FillGradientColorHex
        {
            get { return FillGradientColor.HasValue ? ColorTranslator.ToHtml(FillGradientColor.Value) : string.Empty; }
            set { if (!string.IsNullOrEmpty(value)) FillGradientColor = ColorTranslator.FromHtml(value); else FillGradientColor = null; }
        }
    }

    public enum ShapeType
    {
        Line,
        Rectangle,
        Ellipse,
        Triangle,
        Star,
        Hexagon,
        Arrow,
        Curve,
        Polygon,
        Text,
        RoundedRectangle
    }
}
