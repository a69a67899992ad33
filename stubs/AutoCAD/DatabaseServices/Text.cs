// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): single-line text (TEXT), attributes and multiline text (MTEXT).
// Text extents are estimated without fonts: each character is Height wide (times WidthFactor) and Height tall.
using System;
using System.Globalization;
using System.Text;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum TextHorizontalMode
    {
        TextLeft = 0,
        TextCenter = 1,
        TextRight = 2,
        TextAlign = 3,
        TextMid = 4,
        TextFit = 5,
    }

    public enum TextVerticalMode
    {
        TextBase = 0,
        TextBottom = 1,
        TextVerticalMid = 2,
        TextTop = 3,
    }

    public enum AttachmentPoint
    {
        TopLeft = 1,
        TopCenter = 2,
        TopRight = 3,
        MiddleLeft = 4,
        MiddleCenter = 5,
        MiddleRight = 6,
        BottomLeft = 7,
        BottomCenter = 8,
        BottomRight = 9,
    }

    public class DBText : Entity
    {
        Point3d position;

        public DBText() { }

        public string TextString { get; set; } = "";
        public double Height { get; set; } = 2.5;
        public double WidthFactor { get; set; } = 1;
        public double Rotation { get; set; }
        public double Oblique { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public bool IsDefaultAlignment => HorizontalMode == TextHorizontalMode.TextLeft && VerticalMode == TextVerticalMode.TextBase;

        // Left end of the baseline. For other justifications (except Align and Fit) it follows from AlignmentPoint, as AutoCAD computes it.
        public Point3d Position
        {
            get
            {
                if (IsDefaultAlignment || HorizontalMode == TextHorizontalMode.TextAlign || HorizontalMode == TextHorizontalMode.TextFit)
                    return position;
                double w = TextWidth, h = Height;
                double dx = HorizontalMode == TextHorizontalMode.TextRight ? -w : HorizontalMode == TextHorizontalMode.TextLeft ? 0 : -w / 2;
                double dy = HorizontalMode == TextHorizontalMode.TextMid ? -h / 2
                    : VerticalMode == TextVerticalMode.TextTop ? -h
                    : VerticalMode == TextVerticalMode.TextVerticalMid ? -h / 2 : 0;
                return Along(AlignmentPoint, dx, dy);
            }
            set => position = value;
        }

        internal double TextWidth => Height * WidthFactor * (TextString ?? "").Length;

        Point3d Along(Point3d origin, double dx, double dy)
        {
            double c = Math.Cos(Rotation), s = Math.Sin(Rotation);
            return new Point3d(origin.X + dx * c - dy * s, origin.Y + dx * s + dy * c, origin.Z);
        }

        internal override Extents3d? ComputeExtents()
        {
            Point3d p = Position;
            double w = TextWidth, h = Height;
            return ExtentsOf(p, Along(p, w, 0), Along(p, w, h), Along(p, 0, h));
        }

        public override void TransformBy(Matrix3d transform)
        {
            Vector3d dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(transform);
            Height *= dir.Length;
            Rotation = Curve.NormalizeAngle(Math.Atan2(dir.Y, dir.X));
            position = position.TransformBy(transform);
            AlignmentPoint = AlignmentPoint.TransformBy(transform);
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(Position);
        }
    }

    public class AttributeReference : DBText
    {
        public AttributeReference() { }

        public AttributeReference(Point3d position, string text, string tag, ObjectId style)
        {
            Position = position;
            TextString = text;
            Tag = tag;
        }

        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }

        internal override Extents3d? ComputeExtents() => Invisible ? null : base.ComputeExtents();
    }

    public class MText : Entity
    {
        public MText() { }

        public Point3d Location { get; set; }
        public string Contents { get; set; } = "";
        public double TextHeight { get; set; } = 2.5;
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;

        // Contents without format codes; paragraph breaks become new lines.
        public string Text => PlainText(Contents);

        string[] Lines => Text.Split('\n');

        public double ActualWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines) longest = Math.Max(longest, line.Length);
                double natural = longest * TextHeight;
                return Width > 0 ? Math.Min(Width, natural) : natural;
            }
        }

        public double ActualHeight => Lines.Length * TextHeight;

        internal override Extents3d? ComputeExtents()
        {
            double w = Width > 0 ? Width : ActualWidth, h = ActualHeight;
            int col = ((int)Attachment - 1) % 3, row = ((int)Attachment - 1) / 3;
            double left = -col * w / 2, top = row == 0 ? 0 : row == 1 ? h / 2 : h;
            double c = Math.Cos(Rotation), s = Math.Sin(Rotation);
            Point3d At(double dx, double dy) => new Point3d(Location.X + dx * c - dy * s, Location.Y + dx * s + dy * c, Location.Z);
            return ExtentsOf(At(left, top), At(left + w, top), At(left + w, top - h), At(left, top - h));
        }

        public override void TransformBy(Matrix3d transform)
        {
            Vector3d dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(transform);
            double scale = dir.Length;
            TextHeight *= scale;
            Width *= scale;
            Height *= scale;
            Rotation = Curve.NormalizeAngle(Math.Atan2(dir.Y, dir.X));
            Location = Location.TransformBy(transform);
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(Location);
        }

        internal static string PlainText(string contents)
        {
            var sb = new StringBuilder();
            string s = contents ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '{' || c == '}') continue;
                if (c != '\\' || i + 1 >= s.Length)
                {
                    sb.Append(c);
                    continue;
                }
                char code = s[++i];
                switch (code)
                {
                    case 'P':
                    case 'N':
                        sb.Append('\n');
                        break;
                    case '~':
                        sb.Append(' ');
                        break;
                    case '\\':
                    case '{':
                    case '}':
                        sb.Append(code);
                        break;
                    case 'L':
                    case 'l':
                    case 'O':
                    case 'o':
                    case 'K':
                    case 'k':
                        break;
                    case 'U':
                        if (i + 5 < s.Length && s[i + 1] == '+' && int.TryParse(s.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int u))
                        {
                            sb.Append((char)u);
                            i += 5;
                        }
                        break;
                    case 'S':
                        {
                            int end = s.IndexOf(';', i);
                            if (end < 0) end = s.Length;
                            sb.Append(s.Substring(i + 1, end - i - 1).Replace('^', '/').Replace('#', '/'));
                            i = end;
                            break;
                        }
                    default:
                        {
                            int end = s.IndexOf(';', i);
                            i = end < 0 ? s.Length : end;
                            break;
                        }
                }
            }
            return sb.ToString();
        }
    }
}
