/*
 * Converts between AutoCAD Point3d values and the XDBXYZ and XDBBoundLine types; going to XDBXYZ
 * flattens a point onto the XY plane, so a round trip through trans2XDBPoint and trans2Point3d
 * loses the original Z.
 */
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;

namespace CurveModelHelperTrans
{
    public class CurveModelTransHelper
    {
        public static XDBXYZ trans2XDBPoint(Point3d pt)
        {
            XDBXYZ xdbpoint = new XDBXYZ();
            xdbpoint.x = pt.X;
            xdbpoint.y = pt.Y;
            // Z is forced to 0 whatever the input Z is, so (1, 2, 5) becomes (1, 2, 0).
            xdbpoint.z = 0;
            return xdbpoint;
        }

        public static Point3d trans2Point3d(XDBXYZ pt)
        {
            Point3d oPoint3d = new Point3d(pt.x, pt.y, pt.z);
            return oPoint3d;
        }

        public static XDBBoundLine trans2XDBLine(Point3d p1, Point3d p2)
        {
            XDBBoundLine xDBBoundLine = new XDBBoundLine();
            xDBBoundLine.startPoint = new XDBXYZ();
            xDBBoundLine.endPoint = new XDBXYZ();
            xDBBoundLine.startPoint = trans2XDBPoint(p1);
            xDBBoundLine.endPoint = trans2XDBPoint(p2);
            return xDBBoundLine;
        }
    }
}
