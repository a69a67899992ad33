/*
 * Splits line segments into connected clusters and answers questions about those clusters.
 * GroupLines seeds a cluster from each line not yet visited, and GroupLinesRecursively grows it
 * depth-first through AreLinesConnected. That test accepts a crossing, an endpoint match within
 * 0.01, or an endpoint within 0.5 of the other line. Callers can then drop small clusters with
 * RemoveSmallGroups, find the cluster closest to a point with FindNearestGroup, and read a
 * cluster's Y or X extent.
 */
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaVel.interactive.input;
using static MeldaVel.interactive.input.MathKit;

namespace MeldaVel
{
    public class LineGrouping
    {
        /// <summary>
        /// Checks every line of every group and keeps the group holding the single closest line,
        /// reading the z of the point CGeo.GetNerestDistPt fills as the distance. A failed probe
        /// leaves dz at MaxValue, so it never wins the strict comparison. Ties keep the group found
        /// first, and null comes back when there are no groups or no successful probe.
        /// </summary>
        public static List<XDBBoundLine> FindNearestGroup(Point3d ptTmp, List<List<XDBBoundLine>> groups)
        {
            double dNearestZ = double.MaxValue;
            List<XDBBoundLine> foundGroup = null;
            XDBXYZ startPoint = MathKit.Trans2XDBXYZ(ptTmp);
           
            foreach (List<XDBBoundLine> group in groups)
            {
                foreach (XDBBoundLine line in group)
                {
                    double dz = double.MaxValue;
                    XDBXYZ Pc = new XDBXYZ(); 
                    bool bSuccess = CGeo.GetNerestDistPt(startPoint, line, Pc);
                    if (bSuccess)
                        dz = Pc.z;
                    if (dz < dNearestZ)
                    {
                        dNearestZ = dz;
                        foundGroup = group;
                    }
                }
            }
            return foundGroup;
        }
        /// <summary>
        /// Takes the lowest and highest Y over both endpoints of every line. An empty list returns
        /// Double.MaxValue as min and Double.MinValue as max.
        /// </summary>
        public static Pair<double, double> GetMinMaxFromGroup(List<XDBBoundLine> groups)
        {
            double minY = Double.MaxValue;
            double maxY = Double.MinValue;
            foreach (XDBBoundLine line in groups)
            {
                minY = Math.Min(minY, Math.Min(line.startPoint.y, line.endPoint.y));
                maxY = Math.Max(maxY, Math.Max(line.startPoint.y, line.endPoint.y));
            }
            Pair<double, double> result = new Pair<double, double>(minY,maxY);
            return result;
        }

        /// <summary>
        /// Same scan over X coordinates; here minY and maxY hold the X extremes.
        /// </summary>
        public static Pair<double, double> GetMinMaxXFromGroup(List<XDBBoundLine> groups)
        {
            double minY = Double.MaxValue;
            double maxY = Double.MinValue;
            foreach (XDBBoundLine line in groups)
            {
                minY = Math.Min(minY, Math.Min(line.startPoint.x, line.endPoint.x));
                maxY = Math.Max(maxY, Math.Max(line.startPoint.x, line.endPoint.x));
            }
            Pair<double, double> result = new Pair<double, double>(minY, maxY);
            return result;
        }


        /// <summary>
        /// Membership is transitive. If A touches B and B touches C, all three share a group even
        /// when A and C are apart. Each line joins the first group that reaches it, and groups come
        /// out in the order of their seed line in listAllLine.
        /// </summary>
        public static List<List<XDBBoundLine>> GroupLines(List<XDBBoundLine> listAllLine)
        {
            List<List<XDBBoundLine>> groups = new List<List<XDBBoundLine>>();
            HashSet<XDBBoundLine> visited = new HashSet<XDBBoundLine>(); //已经访问过的




            foreach (var line in listAllLine)
            {
                if (visited.Contains(line))
                {
                    continue;
                }

                var currentGroup = new List<XDBBoundLine >();
                GroupLinesRecursively(line, listAllLine, visited, currentGroup);
                groups.Add(currentGroup);
            }

            return groups;
        }
        /// <summary>
        /// Filters in place with RemoveAll and returns the same list object. With n = 3, groups of
        /// one or two lines are removed and groups of three or more stay.
        /// </summary>
        public static List<List<XDBBoundLine>> RemoveSmallGroups(List<List<XDBBoundLine>> groups, int n)
        {
            groups.RemoveAll(group => group.Count < n);
            return groups;
        }
        /// <summary>
        /// Same filter as the overload above, editing the caller's list directly with no return
        /// value.
        /// </summary>
        public static void RemoveSmallGroups(ref List<List<XDBBoundLine>> groups, int n)
        {
            groups.RemoveAll(group => group.Count < n);
        }
        private static void GroupLinesRecursively(XDBBoundLine line, List<XDBBoundLine> allLines, HashSet<XDBBoundLine> visited, List<XDBBoundLine> currentGroup)
        {
            // The line is marked visited before its neighbours are scanned, so a neighbour that
            // connects back to it is not entered again and the recursion ends.
            currentGroup.Add(line);
            visited.Add(line);

            foreach (var otherLine in allLines)
            {
                if (!visited.Contains(otherLine) && AreLinesConnected(line, otherLine))
                {
                    GroupLinesRecursively(otherLine, allLines, visited, currentGroup);
                }
            }
        }

        private static bool AreLinesConnected(XDBBoundLine line1, XDBBoundLine line2)
        {
            // The tests short-circuit left to right, so the four nearest-point probes in
            // AreLinesCoinciding run only when neither an intersection nor a shared endpoint was
            // found.
            return AreLinesIntersecting(line1, line2) || AreEndpointsEqual(line1, line2) || AreLinesCoinciding(line1, line2);
        }

        private static bool AreLinesIntersecting(XDBBoundLine line1, XDBBoundLine line2)
        {
            XDBXYZ intPoint = new XDBXYZ();
            bool bFind = CGeo.linelineInterPoint(line1, line2, intPoint); ;
            return bFind;
        }

        private static bool AreEndpointsEqual(XDBBoundLine line1, XDBBoundLine line2)
        {
            // Any of the four endpoint pairings counts, each compared through MathKit.IsEqual with
            // 0.01.
            return MathKit.IsEqual(line1.startPoint,line2.startPoint,0.01) || MathKit.IsEqual(line1.startPoint, line2.endPoint, 0.01) ||
                   MathKit.IsEqual(line1.endPoint, line2.startPoint, 0.01) || MathKit.IsEqual(line1.endPoint, line2.endPoint, 0.01);
        }
        private static bool AreLinesCoinciding(XDBBoundLine line1, XDBBoundLine line2)
        {
            // An endpoint within 0.5 of the other segment counts as touching. This joins lines
            // that nearly meet or overlap without crossing.
            double eps = 0.5;
            XDBXYZ intPoint = new XDBXYZ();
            bool bFind;
            bFind = CGeo.GetNerestDistPt(line1.startPoint, line2, intPoint);
            if (bFind)
            {
                if (intPoint.z < eps)
                    return true;
            }
            // z is reset to 9999 between probes so each check starts from a value far above eps,
            // not from the distance left by the previous probe.
            intPoint.z = 9999;
            
            bFind = CGeo.GetNerestDistPt(line1.endPoint, line2, intPoint);
            if (bFind)
            {
                if (intPoint.z < eps)
                    return true;
            }
            intPoint.z = 9999;

            // The test runs both ways because an endpoint of line2 may lie on line1 while neither
            // endpoint of line1 is near line2, as at a T-junction.
            bFind = CGeo.GetNerestDistPt(line2.startPoint, line1, intPoint);
            if (bFind)
            {
                if (intPoint.z < eps)
                    return true;
            }
            intPoint.z = 9999;

            bFind = CGeo.GetNerestDistPt(line2.endPoint, line1, intPoint);
            if (bFind)
            {
                if (intPoint.z < eps)
                    return true;
            }
            return false;
        }
    }
}
