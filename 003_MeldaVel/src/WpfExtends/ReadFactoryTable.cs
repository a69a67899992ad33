/*
 * Finds the tables that CommonDeal.GetDBTable returns for the key "XK" and uses only the first
 * one. It reads the text of one cell and the table's row and column counts, then prints a
 * completion message on the active document's command line. If no table is found, the method
 * returns before reading anything or printing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using AutoCAD;
using System.Collections.Generic;
using System.Linq;
using Table = Autodesk.AutoCAD.DatabaseServices.Table;

namespace MeldaVel
{
    public class ReadFactoryTable
    {

        /// <summary>
        /// 选择表格 寻找数据
        /// </summary>
        public static void GetTableInfo()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor mdTb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database dtb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            //获取工程及本地属性
            Autodesk.AutoCAD.ApplicationServices.Document mdi = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Table XkTable = null;
            //提取许可证中的信息
            AcadDocument thisDrawing = (AcadDocument)mdi.GetAcadDocument();
            AcadModelSpace acadBlockRef = thisDrawing.ModelSpace;
            AcActiveSpace acSSet = thisDrawing.ActiveSpace;
            List<Table> Xklists = new List<Table>();

            //提取许可信息余量
            Xklists = CommonDeal.GetDBTable("XK", "");
            // An empty list ends the method here, so First() on the next step always has a table
            // to return.
            if (Xklists.Count == 0) return;

            //考虑到这东西只会有一张，所以只取第一张
            XkTable = Xklists.First();
            var rows = XkTable.Rows;
            // Cell indices are zero-based, so [3, 1] is the fourth row, second column; Contents[0]
            // takes that cell's first content item.
            var testInfo = XkTable.Cells[3, 1].Contents[0].GetTextString(FormatOption.FormatOptionNone);
            int numRows = XkTable.NumRows;
            int numColumns = XkTable.NumColumns;

            mdi.Editor.WriteMessage("\n" + "" +
                "搜集信息完毕：");

        }



    }




}
