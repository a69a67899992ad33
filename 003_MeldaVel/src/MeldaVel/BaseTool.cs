/*
 * Shared helpers and plain data holders: degree/radian conversion, a mutable Pair, a stake-text
 * calculator, records for plot windows, text, lines and pipe groups, and a static switch that maps
 * model points through a matrix. CStubCalcInfo keeps the parsed start stake in private fields, so
 * InitStartStub has to run before GetNewStub gives meaningful text; its static GetLength parses
 * both of its inputs itself. The plot, text, line and pipe classes have no behaviour of their own.
 * TransModelSpacePoint keeps its flag and matrix in static properties, so one setting affects
 * every caller.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.PlottingServices;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.BoundaryRepresentation;

namespace MeldaVel
{
    public static class BaseTool
    {
        /// <summary>
        /// 角度转为弧度
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static double dgree2Angle(this double degree)
        {
            // Multiplies by pi/180; for example, 90 becomes about 1.5708.
            return degree * Math.PI / 180;
        }
        /// <summary>
        /// 弧度转为角度
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static double angle2degree(this double angle)
        {
            // This is the inverse of dgree2Angle; for example, pi radians gives 180.
            return angle * 180 / Math.PI;
        }
    }

    /// <summary>
    /// Because Pair is a struct, assigning it copies both members, so setting First on a copy
    /// leaves the original unchanged.
    /// </summary>
    public struct Pair<T1, T2>
    {
        /// <summary>
        /// 可以看得出，Pair结构体跟Tuple不一样，Pair的First和Second都是可读写的。
        /// </summary>
        public T1 First { get; set; }
        public T2 Second { get; set; }

        /// <summary>
        /// 构造函数初始化Pair的First和Second值。
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        /// <summary>
        /// 将结果以字符串形式输出，不过我们已经重写了结果的输出模式。
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For example, new Pair<int, string>(1, "a") prints as "(1, a)".
            return string.Format("({0}, {1})", First, Second);
        }
    }

    /// <summary>
    /// Parses a start stake text such as "K12+345.6" into a prefix, a kilometre number and a metre
    /// offset, then produces new stake texts at given distances from that start.
    /// </summary>
    class CStubCalcInfo
    {
        public double dStartX { get; set; } = Double.MaxValue;
        public bool m_blnAddMod { get; set; } = true;//默认是桩号起点不小于桩号终点
        /// <summary>
        /// JudgeMinus sets this to true, and InitStartStub does not reset it.
        /// </summary>
        public bool m_IsStartMinus { get; set; } = false;//默认是桩号起点不小于桩号终点
        /// <summary>
        /// GetNewStub scales an offset by dXScale/1000: the default of 1000 leaves distances
        /// unchanged, and 500 halves them.
        /// </summary>
        double dXScale = 1000;//桩号比例
        string strPreFix = "";//桩号前缀
        double dStartFirst = 0;
        double dStartSecond = 0;
        /// <summary>
        /// Scale and add mode are stored first. The parser is then picked by separator, and a "+"
        /// wins over a "-". Text with neither separator leaves the prefix and offsets as they were.
        /// Parse errors are not thrown to the caller: they are written to the active document's
        /// command line.
        /// </summary>
        public void InitStartStub(string sStart, double dblScale, bool blnAddMod = true)//初始化
        {
            m_blnAddMod = blnAddMod;
            try
            {
                dXScale = dblScale;
                sStart = sStart.Trim();
                if (sStart.Contains("+"))
                    JudgePlus(sStart);
                else if (sStart.Contains("-"))
                    JudgeMinus(sStart);
                else
                    return;
            }
            catch (System.Exception exc)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage("桩号初始化异常，异常原因：" + exc.Message + "。\n");
            }
        }
        /// <summary>
        /// 判断桩号起点是 里程加上后续长度
        /// </summary>
        /// <param name="sStart"></param>
        public void JudgePlus(string sStart)
        {
            string[] strArr = new string[] { "+" };
            // Empty parts are removed, so any text that does not give exactly two parts leaves the
            // fields untouched; "+200" and "K1+2+3" are two examples.
            string[] strArrTemp = sStart.Split(strArr, StringSplitOptions.RemoveEmptyEntries);
            if (strArrTemp.Length != 2)
                return;

            // The first part is reduced to its digits. If characters were removed, the text before
            // those digits becomes the prefix: "K12+345.6" gives prefix "K", dStartFirst 12 and
            // dStartSecond 345.6. If the digits are not contiguous, IndexOf returns -1 and
            // Substring throws, which InitStartStub catches.
            string strFirst = Regex.Replace(strArrTemp[0], "[^0-9]+", "");
            if (strFirst.Length < strArrTemp[0].Length)
            {
                strPreFix = strArrTemp[0].Substring(0, strArrTemp[0].IndexOf(strFirst));
            }
            dStartFirst = Convert.ToDouble(strFirst);
            // This part is parsed with the current culture, while GetNewStub formats its output
            // with en-US.
            dStartSecond = Convert.ToDouble(strArrTemp[1]);//后续总长
        }
        public void JudgeMinus(string sStart)
        {
            // The flag is set before the split check, so it stays true even when the text does not
            // split into two parts.
            m_IsStartMinus = true;
            string[] strArr = new string[] { "-" };
            string[] strArrTemp = sStart.Split(strArr, StringSplitOptions.RemoveEmptyEntries);
            if (strArrTemp.Length != 2)
                return;

            string strFirst = Regex.Replace(strArrTemp[0], "[^0-9]+", "");
            if (strFirst.Length < strArrTemp[0].Length)
            {
                strPreFix = strArrTemp[0].Substring(0, strArrTemp[0].IndexOf(strFirst));
            }
            dStartFirst = Convert.ToDouble(strFirst);
            double dTemp = Convert.ToDouble(strArrTemp[1]);
            // The metre part is stored negated: "K5-200" gives prefix "K", dStartFirst 5 and
            // dStartSecond -200.
            dStartSecond = -dTemp;//后续总长
        }
        /// <summary>
        /// 递增偏移桩号
        /// </summary>
        /// <param name="dblOffsetDist"></param>
        /// <returns></returns>
        public string GetNewStub(double dblOffsetDist,string sFormat1 = "f0",string sFormat2 = "f1")//桩号前的字符串,前的整数格式化,后的整数格式化
        {
            // The offset is scaled and then added to the stored metre offset, or taken from it
            // when m_blnAddMod is false. The total in kilometres is split into whole kilometres
            // and remaining metres. Example: after "K12+345.6" with scale 1000 in add mode, an
            // offset of 700 gives 1.0456 km. That is 1 km and 45.6 m, so the result is "K13+45.6",
            // because the metres are not zero-padded.
            dblOffsetDist = dXScale * dblOffsetDist / 1000;
            System.Globalization.CultureInfo enUS = new System.Globalization.CultureInfo("en-US");
            //桩号采用逻辑递增还是逻辑递减 桩号增加表示里程增加
            double dblBackwardLength;
            if (this.m_blnAddMod)
                dblBackwardLength = (dStartSecond + dblOffsetDist) / 1000;
            else
                dblBackwardLength = (dStartSecond - dblOffsetDist) / 1000;

            double dblKm = Math.Truncate(dblBackwardLength);
            double dblMetre = (dblBackwardLength - dblKm) * 1000;
            string strHD = dblMetre.ToString(sFormat2, (IFormatProvider)enUS);
            // If rounding to sFormat2 reaches 1000, the kilometre moves one step in the direction
            // of the metres' sign and the metres reset to zero. For example, 999.96 under f1 would
            // round to "1000.0".
            if (Math.Abs(double.Parse(strHD, (IFormatProvider)enUS)) >= 1000)
            {
                dblKm += Math.Sign(dblMetre);
                strHD = (0.0).ToString(sFormat2, (IFormatProvider)enUS);
            }
            string strYF = (dblKm + dStartFirst).ToString(sFormat1, (IFormatProvider)enUS);

            // Negative metres already carry their "-", so no "+" is added. For example, "K5+200"
            // in subtract mode with offset 500 gives -0.3 km, which truncates to -0 km and -300 m,
            // and yields "K5-300.0".
            if (strHD.Contains("-"))
                return strPreFix + strYF + strHD;
            else
                return strPreFix + strYF + "+" + strHD;
        }

        /// <summary>
        ///  如果sStart 为负数 sEnd 为正数 那么返回的值计算就是误差的
        /// 1+000转换成1000
        //1+200 转为1200
        /// </summary>
        /// <param name="sStart"></param>
        /// <param name="sEnd"></param>
        /// <param name="sFormat1"></param>
        /// <returns></returns>
        /// <summary>
        /// 计算长度差
        /// </summary>
        /// <param name="sStart"></param>
        /// <param name="sEnd"></param>
        /// <param name="sFormat1"></param>
        /// <returns></returns>
        public static string GetLength(string sStart, string sEnd, string sFormat1 = "f1")
        {
            // Each stake becomes kilometres×1000 plus metres, and the result is end minus start,
            // formatted with en-US. For example, "K1+200" and "K2+050" give 2050 − 1200, so
            // "850.0".
            double dblStart = 0, dblEnd = 0;

            string[] strArr = new string[] { "+" }, strArr2 = new string[] { "+" };

            // A "k" anywhere drops only the first character, and a non-digit first character is
            // then dropped again: "DK1+200" loses "D" and then "K". An empty text throws at the
            // first-character check, and nothing here catches it.
            if (sStart.Contains("k") || sStart.Contains("K"))
                sStart = sStart.Substring(1);
            string strHead = sStart[0].ToString();
            if (!Regex.IsMatch(strHead, "[0-9]"))
            {
                sStart = sStart.Substring(1);
            }
            if (sEnd.Contains("k") || sEnd.Contains("K"))
                sEnd = sEnd.Substring(1);
            strHead = sEnd[0].ToString();
            if (!Regex.IsMatch(strHead, "[0-9]"))
            {
                sEnd = sEnd.Substring(1);
            }

            // Only the start may use "-". The end is always split on "+", so an end such as
            // "K0-100" does not split into two parts and counts as 0, like any text that does not
            // split.
            if (sStart.Contains("-"))
            {
                strArr = new string[] { "-" };
            }


            string[] strArrTemp = sStart.Split(strArr, StringSplitOptions.RemoveEmptyEntries);
            if (strArrTemp.Length == 2)
            {
                dblStart = 1000 * Convert.ToDouble(strArrTemp[0]);
                if (sStart.Contains("-"))
                    dblStart -= Convert.ToDouble(strArrTemp[1]);
                else
                    dblStart += Convert.ToDouble(strArrTemp[1]);
            }
            strArrTemp = sEnd.Split(strArr2, StringSplitOptions.RemoveEmptyEntries);
            if (strArrTemp.Length == 2)
            {
                dblEnd = 1000 * Convert.ToDouble(strArrTemp[0]);
                dblEnd += Convert.ToDouble(strArrTemp[1]);

            }
            double dblLength = dblEnd - dblStart;
            System.Globalization.CultureInfo enUS = new System.Globalization.CultureInfo("en-US");
            return dblLength.ToString(sFormat1, (IFormatProvider)enUS);
        }

    }

    /// <summary>
    /// 列车模型中对打印区域的记录信息
    /// </summary>
    public class CPlotWindow
    {
        /// <summary>
        /// 打印区左下角
        /// </summary>
        public XYZPoint m_plotLeftDown { get; set; }
        /// <summary>
        /// 打印区右上角
        /// </summary>
        public XYZPoint m_plotRightUp { get; set; }
        
        public string strPdfFileName = "";
       
        /// <summary>
        /// 签字模型
        /// </summary>
        public SignatureModel SignatureContent { get; set; } = new SignatureModel();

        public List<CPointInfo> listRoadInfo { get; set; } = new List<CPointInfo>();
    }



    /// <summary>
    /// 简单文本类型
    /// </summary>
    class CTextInfo
    {
        public Handle Handle { get; set; }
        public string TextString { get; set; }
        public Point3d Position { get; set; }
        public Point3d MaxPoint { get; set; }
        public Point3d MinPoint { get; set; }
        public DBText textEntity { get; set; }
    }

    class CMatrix3dInfo
    {
        /// <summary>
        /// 由3个轴和1个平移向量组成的一个4阶方阵，用于完成向量在不同坐标系下的变换
        /// </summary>
        public Matrix3d mt { get; set; }
    }

    class CLineInfo
    {
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
        public string type { get; set; } = "line";
    }

    class CZhiguanInfo
    {
        public double dLengthAll { get; set; }//总长度
        public Point3d ptStart { get; set; }
        public Point3d ptEnd { get; set; }
        public List<Polyline> listColect { get; set; } = new List<Polyline>();//支管 
        public List<double> listPlineLength { get; set; } = new List<double>();//支管长度
        public CTextInfo txtInfo { get; set; }
    }
    class CPipeGroupInfo
    {
        /// <summary>
        /// 管线名称
        /// </summary>
        public string sPipeName { get; set; }
        /// <summary>
        /// 管线类型：给水管、雨水管
        /// </summary>
        public string Professional { get; set; } = "给水管";
        /// <summary>
        /// 总长度
        /// </summary>
        public double dLengthAll { get; set; }
        public Point3d ptStart { get; set; }
        public Point3d ptEnd { get; set; }
        /// <summary>
        /// 主管 
        /// </summary>
        public List<Polyline> listMainPipeColect { get; set; } = new List<Polyline>();
        /// <summary>
        /// 主管长度
        /// </summary>
        public List<double> listPlineLength { get; set; } = new List<double>();
        /// <summary>
        /// 主管管径
        /// </summary>
        public List<string> listPlineDiameter { get; set; } = new List<string>();
        /// <summary>
        /// 支管
        /// </summary>
        public List<CZhiguanInfo> listZhiguanInfo { get; set; } = new List<CZhiguanInfo>();
        public CTextInfo txtStart { get; set; }
        public CTextInfo txtEnd { get; set; }

        /// <summary>
        /// 聚拢在中心线的尺寸标注
        /// </summary>
        public List<AlignedDimension> listDim2CenterLineInfo { get; set; } = new List<AlignedDimension>();
        /// <summary>
        /// 聚拢在红线的尺寸标注
        /// </summary>
        public List<AlignedDimension> listDim2RedLineInfo { get; set; } = new List<AlignedDimension>();

    }
    class CPipeGroupTrolleyWireInfo
    {
        /// <summary>
        /// 管线名称
        /// </summary>
        public string sPipeName { get; set; }
        /// <summary>
        /// 总长度
        /// </summary>
        public double dLengthAll { get; set; }
        public Point3d ptStart { get; set; }
        public Point3d ptEnd { get; set; }
        /// <summary>
        /// 引出线上标注点处
        /// </summary>
        public Point3d Position { get; set; }
        /// <summary>
        /// 引出线长度
        /// </summary>
        public double PlineLength { get; set; }
        /// <summary>
        /// 主管 
        /// </summary>
        public List<Polyline> listMainPipeColect { get; set; } = new List<Polyline>();
        /// <summary>
        /// 主管长度
        /// </summary>
        public List<double> listPlineLength { get; set; } = new List<double>();
        public CTextInfo txtStart { get; set; }
        public CTextInfo txtEnd { get; set; }

        /// <summary>
        /// 聚拢在红线的尺寸标注
        /// </summary>
        public List<AlignedDimension> listDim2RedLineInfo { get; set; } = new List<AlignedDimension>();

    }
    class CAllPipeInfo
    {
        public string sRoadName { get; set; }
        public string sType { get; set; } = "干管";         //干管 和 支管 ，干管为Line 支管为Polyline
        public string sDiameter { get; set; } = "";//管径 如果是Line不需要 如果是支管需要赋值
        public double dLengthAll { get; set; }//总长度
    }

    class TransModelSpacePoint
    {
        /// <summary>
        /// Both members are static, so a value set here applies to every later call of tran2dcs
        /// until it is changed.
        /// </summary>
        public static bool IsNeedTrans { get; set; } = false;
        public static Matrix3d mtModel { get; set; }
        //对于输出文本的特殊 先坐标转换转到这个点 再用transformto函数转到图纸坐标系  否则Mview充满全屏的情况下无法转换
        public static Point3d tran2dcs(Point3d ptWcs)
        {
            // With the flag off, the point comes back unchanged, Z included. With it on, the point
            // is transformed by mtModel and Z is set to 0.
            if (!IsNeedTrans)
                return new Point3d(ptWcs.X, ptWcs.Y, ptWcs.Z);
            else
            {
                Point3d ptDcs = ptWcs.TransformBy(mtModel);
                return new Point3d(ptDcs.X, ptDcs.Y, 0);
            }
        }
    }
}
