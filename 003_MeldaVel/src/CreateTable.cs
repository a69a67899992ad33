/*
 * Builds a four-column pipe summary table in the active drawing through the AutoCAD COM interface.
 * The user picks an insertion point, and the table is added to whichever space is active. Each
 * CPipeInfo fills one data row below a merged title row and a header row. Sizes, text, colors and
 * alignment are applied after the table exists.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.InteropServices;
using AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace MeldaVel
{
    public class CreateTable
    {
        /// <summary>
        /// Expects a non-null list; an empty list yields a table with only the title and header
        /// rows.
        /// </summary>
        public static void Create(List<CPipeInfo> listPipes)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.ApplicationServices.Document document = Application.DocumentManager.MdiActiveDocument;
            AutoCAD.AcadTable acadTable = null;
            AutoCAD.AcadDocument acadDoc = (AutoCAD.AcadDocument)document.GetAcadDocument();
            AutoCAD.AcadModelSpace acadMSpace = acadDoc.ModelSpace; //获取模型空间   
            AutoCAD.AcActiveSpace spaceKind = acadDoc.ActiveSpace;//先判断当前空间是模型空间还是图纸空间 
            PromptPointOptions ppo = new PromptPointOptions("请选择表格插入位置\n");//坐标选取  
            PromptPointResult ppr = ed.GetPoint(ppo);
            double[] point = new double[3];
            point[0] = 0; point[1] = 0; point[2] = 0;
            // If the point prompt is cancelled or fails, the table is still inserted at the
            // origin.
            if (ppr.Status == PromptStatus.OK)//完成坐标选取  
            {
                point[0] = ppr.Value[0];
                point[1] = ppr.Value[1];
                point[2] = ppr.Value[2];
            }

            // Two extra rows hold the title and header; for example, 3 pipes give 5 rows, with
            // data in rows 2 to 4.
            int nRow = listPipes.Count + 2;//行数
            int nColumn = 4;//列数

            AutoCAD.AcadAcCmColor aType;

            // The table goes into paper space when that is the active space, otherwise into model
            // space.
            if (spaceKind == AutoCAD.AcActiveSpace.acPaperSpace)
            {
                AutoCAD.AcadPaperSpace acadPSpace = acadDoc.PaperSpace;
                acadTable = acadPSpace.AddTable(point, nRow, nColumn, 3.0, 10.0);//在指定位置以及指定行列数插入表格  行高3.0  列宽10.0
            }
            else
            {
                acadTable = acadMSpace.AddTable(point, nRow, nColumn, 3.0, 10.0);   //插入一个表格
            }

            acadTable.SetTextHeight(2, 3.5);//设置标题行文字高度 3.5
            acadTable.SetTextHeight(4, 3);//设置表头行文字高度为3
            acadTable.SetTextHeight(1, 2.5);//设置数据行文字高度为2.5


            // Merges row 0 across columns 0 to 3 so the title spans the full table width.
            acadTable.MergeCells(0, 0, 0, 3);

            for (int k = 0; k < nRow; k++)
            {
                // Replaces the 3.0 row height passed to AddTable with 6.0 for every row.
                acadTable.SetRowHeight(k, 6.0);
            }


            for (int k = 2; k < nRow; k++)
            {
                // Row k shows list item k - 2, skipping the title and header rows.
                acadTable.SetText(k, 0, listPipes[k - 2].PipeName);
                acadTable.SetText(k, 1, listPipes[k - 2].PipeTypeName);
                acadTable.SetText(k, 2, listPipes[k - 2].Diameter);
                acadTable.SetText(k, 3, listPipes[k - 2].Length);
            }

            // These widths override the 10.0 passed to AddTable; together they make the table 110
            // units wide.
            acadTable.SetColumnWidth(0, 49.0);
            acadTable.SetColumnWidth(1, 17.0);
            acadTable.SetColumnWidth(2, 25.0);
            acadTable.SetColumnWidth(3, 19.0);

            acadTable.SetText(0, 0, "主要经济技术指标表");
            acadTable.SetText(1, 0, "管线类型");
            acadTable.SetText(1, 1, "等级");
            acadTable.SetText(1, 2, "管线规格");
            acadTable.SetText(1, 3, "长度(m)");

         

            // One color object, created from its COM class ID and set to yellow, is reused for the
            // content and grid lines of all three row types.
            aType = (AutoCAD.AcadAcCmColor)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("125BB201-D62C-4E2D-9243-339F8CD86915")));  //创建一种颜色类型
            aType.ColorIndex = AutoCAD.AcColor.acYellow;
            acadTable.SetContentColor(2, aType);
            acadTable.SetContentColor(4, aType);
            acadTable.SetContentColor(1, aType);
            // The first argument selects grid lines and the second the row type, using the same
            // row codes as the text-height calls.
            acadTable.SetGridColor(1, 2, aType);
            acadTable.SetGridColor(4, 2, aType);
            acadTable.SetGridColor(8, 2, aType);
            acadTable.SetGridColor(32, 2, aType);
            acadTable.SetGridColor(1, 4, aType);
            acadTable.SetGridColor(4, 4, aType);
            acadTable.SetGridColor(8, 4, aType);
            acadTable.SetGridColor(32, 4, aType);
            acadTable.SetGridColor(16, 4, aType);
            acadTable.SetGridColor(1, 1, aType);
            acadTable.SetGridColor(4, 1, aType);
            acadTable.SetGridColor(8, 1, aType);
            acadTable.SetGridColor(32, 1, aType);
            acadTable.SetGridColor(16, 1, aType);
            // Only the data rows, type 1, get centered alignment here.
            acadTable.SetAlignment(1, AutoCAD.AcCellAlignment.acMiddleCenter);
            doc.Editor.WriteMessage("\n表格生成完毕：");
        }
    }
}
