// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): single-line text (TEXT), attributes and multiline text (MTEXT).
// Text extents are estimated without fonts: each character is Height wide (times WidthFactor) and Height tall.
using System;
using System.Globalization;
using System.Text;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBText : Entity
    {
        public DBText() { }

        public string TextString { get; set; } = "";
        public double Height { get; set; } = 2.5;
        public double WidthFactor { get; set; } = 1;
        public double Rotation { get; set; }

        // Left end of the baseline.
        public Point3d Position { get; set; }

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
            Position = Position.TransformBy(transform);
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(Position);
        }
    }

    public class AttributeReference : DBText
    {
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

        // Location is the top-left corner.
        internal override Extents3d? ComputeExtents()
        {
            double w = Width > 0 ? Width : ActualWidth, h = ActualHeight;
            double c = Math.Cos(Rotation), s = Math.Sin(Rotation);
            Point3d At(double dx, double dy) => new Point3d(Location.X + dx * c - dy * s, Location.Y + dx * s + dy * c, Location.Z);
            return ExtentsOf(At(0, 0), At(w, 0), At(w, -h), At(0, -h));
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
