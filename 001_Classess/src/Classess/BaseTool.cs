/*
 * Extension methods that convert between degrees and radians by scaling with π/180. For example,
 * 90 becomes π/2.
 */
namespace Gcode
{
    public static class BaseTool
    {
        public static double dgree2Angle(this double degree)
        {
            return degree * System.Math.PI / 180;
        }

        public static double angle2degree(this double angle)
        {
            return angle * 180 / System.Math.PI;
        }
    }
}
