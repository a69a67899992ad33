/*
 * Describes a section with its width and height as text, the pipes placed in it, and an optional
 * bounding box given by two corner points. XYZPoint carries three coordinates, but its distance
 * method works in the plane only.
 */
using System;
using System.Collections.Generic;

namespace MeldaVel
{
    public class XYZPoint
    {
        public XYZPoint() { }
        public XYZPoint(double x,double y,double z) 
        { 
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        /// <summary>
        /// Plane distance only, with Z ignored: from (0,0,0) to (3,4,10) gives sqrt(9+16) = 5. A
        /// null p2 throws NullReferenceException.
        /// </summary>
        public double DistanceTo(XYZPoint p2)
        {
            return Math.Sqrt((X - p2.X) * (X - p2.X) + (Y - p2.Y) * (Y - p2.Y));
        }
    }
    public class CSectionInfo : CBase
    {
        public string Num { get; set; }
        public string Name { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so pipes can be added at once.
        /// </summary>
        public List<CPipeInfoInsideSection> listPipes = new List<CPipeInfoInsideSection>();
        /// <summary>
        /// Both corners stay null until assigned, so check them before use.
        /// </summary>
        public XYZPoint ptMin = null;
        public XYZPoint ptMax = null;
    }
}
