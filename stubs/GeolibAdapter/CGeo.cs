// Stand-in for GeolibAdapter's CGeo: line intersections and nearest point, worked in the x,y plane.
using System;

namespace GeolibAdapter
{
    public static class CGeo
    {
        const double Eps = 1e-9;

        // Crossing point of the two segments (ends included); false when they do not cross or are parallel.
        public static bool linelineInterPoint(XDBBoundLine a, XDBBoundLine b, XDBXYZ result)
        {
            if (!LineParams(a, b, out double t, out double u))
                return false;
            if (t < -Eps || t > 1 + Eps || u < -Eps || u > 1 + Eps)
                return false;
            Store(a, t, result);
            return true;
        }

        // Crossing point of the two lines taken as infinite; false when they are parallel.
        public static bool getInterPoint(XDBBoundLine a, XDBBoundLine b, XDBXYZ result)
        {
            if (!LineParams(a, b, out double t, out double u))
                return false;
            Store(a, t, result);
            return true;
        }

        // Nearest point of the segment to p: x,y hold that point, z the distance from p to it.
        // False when the segment has no length.
        public static bool GetNerestDistPt(XDBXYZ p, XDBBoundLine line, XDBXYZ result)
        {
            double x1 = line.startPoint.x, y1 = line.startPoint.y;
            double dx = line.endPoint.x - x1, dy = line.endPoint.y - y1;
            double len2 = dx * dx + dy * dy;
            if (len2 < Eps * Eps)
                return false;
            double t = ((p.x - x1) * dx + (p.y - y1) * dy) / len2;
            t = Math.Max(0.0, Math.Min(1.0, t));
            double fx = x1 + t * dx, fy = y1 + t * dy;
            result.x = fx;
            result.y = fy;
            result.z = Math.Sqrt((p.x - fx) * (p.x - fx) + (p.y - fy) * (p.y - fy));
            return true;
        }

        // Parameters t on a and u on b (0 at start, 1 at end) where the two lines meet.
        static bool LineParams(XDBBoundLine a, XDBBoundLine b, out double t, out double u)
        {
            t = u = 0;
            double ax = a.endPoint.x - a.startPoint.x, ay = a.endPoint.y - a.startPoint.y;
            double bx = b.endPoint.x - b.startPoint.x, by = b.endPoint.y - b.startPoint.y;
            double denom = ax * by - ay * bx;
            double scale = Math.Sqrt((ax * ax + ay * ay) * (bx * bx + by * by));
            if (scale < Eps || Math.Abs(denom) <= Eps * scale)
                return false;
            double cx = b.startPoint.x - a.startPoint.x, cy = b.startPoint.y - a.startPoint.y;
            t = (cx * by - cy * bx) / denom;
            u = (cx * ay - cy * ax) / denom;
            return true;
        }

        static void Store(XDBBoundLine a, double t, XDBXYZ result)
        {
            result.x = a.startPoint.x + t * (a.endPoint.x - a.startPoint.x);
            result.y = a.startPoint.y + t * (a.endPoint.y - a.startPoint.y);
            result.z = a.startPoint.z + t * (a.endPoint.z - a.startPoint.z);
        }
    }
}
