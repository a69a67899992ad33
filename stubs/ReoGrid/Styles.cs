// Stand-in for ReoGrid's style and settings types: range styles, alignments, colours, borders, worksheet settings.
using System;

namespace unvell.ReoGrid
{
    [Flags]
    public enum PlainStyleFlag : long
    {
        None = 0,
        BackColor = 1,
        HorizontalAlign = 2,
        HorizonAlign = HorizontalAlign,
        VerticalAlign = 4,
    }

    public enum ReoGridHorAlign
    {
        General,
        Center,
    }

    public enum ReoGridVerAlign
    {
        General,
        Middle,
    }

    public struct SolidColor
    {
        public SolidColor(byte a, byte r, byte g, byte b)
        {
            A = a; R = r; G = g; B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static implicit operator SolidColor(System.Windows.Media.Color c) => new SolidColor(c.A, c.R, c.G, c.B);
    }

    public class WorksheetRangeStyle
    {
        public PlainStyleFlag Flag { get; set; }
        public SolidColor BackColor { get; set; }
        public ReoGridHorAlign HAlign { get; set; }
        public ReoGridVerAlign VAlign { get; set; }
    }

    public enum BorderLineStyle
    {
        None,
        BoldSolid,
    }

    [Flags]
    public enum BorderPositions
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        All = Top | Bottom | Left | Right,
    }

    public struct RangeBorderStyle
    {
        public SolidColor Color { get; set; }
        public BorderLineStyle Style { get; set; }
    }

    [Flags]
    public enum WorksheetSettings : long
    {
        None = 0,
        View_ShowRowHeader = 1,
        View_ShowColumnHeader = 2,
        Edit_Readonly = 4,
        Edit_AutoFormatCell = 8,
        Edit_AllowAdjustRowHeight = 16,
    }
}
