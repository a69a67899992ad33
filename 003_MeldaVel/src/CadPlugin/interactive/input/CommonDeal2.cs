/*
 * Pairs each table text with the vertical band between the horizontal lines above and below it,
 * then lets a caller look up text by a Y coordinate. GetTextInfos builds the sorted band list
 * through CommonDeal.GetUpDownRange, and GetTextInfoByTextPos reads that list, so the first must
 * run before the second.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using static MeldaVel.interactive.input.MathKit;
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
namespace MeldaVel
{
    /// <summary>
    /// Sorting puts entries in reading order. Higher Y comes first, and entries whose Y values
    /// MathKit.IsEqual treats as equal are ordered by ascending X. For example, (1,20) sorts before
    /// (5,10), and (2,10) sorts before (5,10).
    /// </summary>
    class CTextMinMaxInfo : IComparable<CTextMinMaxInfo> 
    {
        public string TextString { get; set; }
        public Point3d Position { get; set; }
        public double dMaxPoint { get; set; }
        public double dMinPoint { get; set; }
        public int CompareTo(CTextMinMaxInfo other)
        {
            if (IsEqual(Position.Y, other.Position.Y))
            {
                return Position.X.CompareTo(other.Position.X);
            }
            else
            { 
                return other.Position.Y.CompareTo(Position.Y);
            }
        }
    }
    class CommonDeal2
    {



        public static bool GetTextInfos(List<DBText> listTextInRange, List<XDBBoundLine> listLineAll_Hori, out List<CTextMinMaxInfo> listTextInfo)
        {
            listTextInfo = new  List<CTextMinMaxInfo>();
            //遍历查表格所有文字--上下划线
            for (int i = 0; i < listTextInRange.Count; i++)
            {
                DBText textHeader = listTextInRange[i];
                // Bounds is nullable, and .Value throws InvalidOperationException for a text with
                // no extents.
                Point3d ptMin = textHeader.Bounds.Value.MinPoint;
                Point3d ptMax = textHeader.Bounds.Value.MaxPoint;
                double dLength = ptMax.Y - ptMin.Y;
                // The search reaches 50 text heights, so a text 2.5 units tall looks up to 125
                // units away for bounding lines.
                double dSearchThres = dLength * 50; //探测距离字体的倍数

                double dMinPoint = 0;
                double dMaxPoint = 0;

                bool bFoundRange = CommonDeal.GetUpDownRange(listLineAll_Hori,  textHeader, ref dMaxPoint, ref dMinPoint, dSearchThres);
                // Texts with no bounding lines found are dropped, so the result can be shorter
                // than the input.
                if (!bFoundRange)
                {
                    continue;
                }

                listTextInfo.Add(new CTextMinMaxInfo() { TextString = textHeader.TextString, Position = textHeader.Position, dMaxPoint = dMaxPoint, dMinPoint = dMinPoint });
            }
            listTextInfo.Sort();
            // Always returns true. An empty result means no text had a range.
            return true;
        }


        public static string GetTextInfoByTextPos(List<CTextMinMaxInfo> listTextInfo, Point3d ptFind)
        {
            string strName = "";
            foreach (CTextMinMaxInfo infoTest in listTextInfo)
            {
                // The band test is strict at the bottom and widened by 0.1 at the top. With min 10
                // and max 15, Y 15.05 matches while Y 10 does not. Every matching text is appended
                // in list order, and no match yields an empty string.
                if (ptFind.Y < infoTest.dMaxPoint+ 0.1 && ptFind.Y > infoTest.dMinPoint)
                {
                    strName += infoTest.TextString;
                }

            }
            return strName;
        }



    }
}
