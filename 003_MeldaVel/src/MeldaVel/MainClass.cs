/*
 * Registers AutoCAD commands that open data-collection windows, merge intermediate files into BDB
 * exports, query and change layers, and export a BDB file from a plotted PDF. Most collection
 * commands create a new window, show it modeless so drawing work can continue, and store it in a
 * static field that other code can reach. The merge-and-export commands read temporary files into
 * TotalData objects, copy selected lists into one object, and pass it to a modal self-check
 * dialog; the export only runs if that dialog reports IsExport. The szDealBdb path first checks
 * the current layout's plot settings and serializes the pipe lists and plot settings to JSON. A
 * background thread then waits for plotting to end and writes the BDB file next to the produced
 * PDF, updating a progress bar through its dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Windows;
using Microsoft.CSharp.RuntimeBinder;
using MeldaVel.WPF;
using Window = Autodesk.AutoCAD.Windows.Window;
using Autodesk.AutoCAD.Runtime;
using RedactionManager.UI.CheckTable;
using System.Windows;
using MeldaVel.Command;
using MeldaVel.interactive.input;
using MeldaVel.Common;
using AutoCAD;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Curve = Autodesk.AutoCAD.DatabaseServices.Curve;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Clipboard = System.Windows.Clipboard;
using MessageBox = System.Windows.MessageBox;
using Arc = Autodesk.AutoCAD.DatabaseServices.Arc;
using LORLELIN.PDFCreator;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace MeldaVel
{
    /// <summary>
    /// The command methods are instance methods, so AutoCAD may create a separate MainClass object
    /// per document. Window references and the progress bar are therefore static fields, shared by
    /// every document's instance.
    /// </summary>
    public class MainClass
    {
        #region 导出bdb
        /// <summary>
        /// Created by exportbdbFun and used by both of its worker threads. The ticker thread raises
        /// Value, and the waiting thread sets it to 100 and closes it through its Dispatcher.
        /// </summary>
        static BDBProgressBar bDBProgressBar = null;
        /// <summary>
        /// Holds the ticker thread started by exportbdbFun, which adds 2 to the progress bar every
        /// 500 ms until the value reaches 90.
        /// </summary>
        private static System.Threading.Thread threadBDB = null;
        private static System.Threading.Thread thread = null;
        #endregion

        #region 主界面单实例(非模态非做成实例化)
        /// <summary>
        /// Each command below replaces its field with a fresh window on every call. An earlier
        /// window that is still open stays open but is no longer referenced here.
        /// </summary>
        public static FormCollectGalleryPlan g_FormCollectGalleryPlan = null;
        /// <summary>
        /// Despite its name, this field holds the gas horizontal-layout window opened by
        /// R1Ga1DataGet.
        /// </summary>
        public static FormGalleryCollectHorizon g_ShowExtendPropertyControl = null;
        public static FormGalleryCollectVertical g_FormGalleryCollectVertical = null;

        /// <summary>
        /// Assigned by both R1FactoryDataGet and R2FactoryDataGet, which open the same window type.
        /// </summary>
        public static FormFactoryCollect g_FormFactoryCollect = null;

        public static FormPipeCollectHorizon g_FormPipeCollectHorizon = null;
        public static FormPipeCollectVertical g_FormPipeCollectVertical = null;
        public static FormCollectRoadPlan g_FormCollectRoadPlan = null;
        public static FormCollectHighway g_FormCollectHighway = null;

        public static FormCollectBriagePlan g_FormCollectBriagePlan = null;
        /// <summary>
        /// Assigned by both R1RiverPlan and cmdCollectRiver, each creating a new FormRiverNew.
        /// </summary>
        public static FormRiverNew g_FormCollectRiverPlan = null;

        public static FormUnderStationMain g_FormUnderStationMain = null;
        public static FormUnderStationAttatch g_FormUnderStationAttatch = null;
        public static FormGroundStation g_FormGroundStation = null;
        public static FormRangeAttatch g_FormRangeAttatch = null;
        public static FormRoadBase g_FormRoadBase = null;
        public static FormRoadBaseV g_FormRoadBaseV = null;
        
        public static FormUnderRange g_FormUnderRange = null;
        public static FormGaojiaRange g_FormGaojiaRange = null;
        public static FormStation1 g_FormStation1 = null;
        public static FormManyRange g_FormManyRange = null;
        public static FormManyCar g_FormManyCar = null;
        public static FormManyAttatch g_FormManyAttatch = null;

        //地铁
        public static FormCollectRailCar g_FormCollectRailCar =null;
        public static FormCollectRailSubAll g_FormCollectRailSubAll = null;
        public static FormCollectRailSubV g_FormCollectRailSubV = null;
        /// <summary>
        /// exportbdbFun reads ProjectName.Text from this window when the field is non-null. When it
        /// is null, the BDB is written with an empty project name.
        /// </summary>
        public static MainWindow g_MainWindow = null;

        public static FormCollectPipe g_FormCollectPipe = null;
        public static FormCollectFactory g_FormCollectFactory = null;
        public static FormCollectGallery g_FormCollectGallery = null;
        public static FormCollectBriage g_FormCollectBriage = null;
        public static FormCollectRailway g_FormCollectRailway = null;
        public static FormCollectRoad g_FormCollectRoad = null;

        //地铁站房
        public static FormZhanfang g_FormZhanfang = null;
        public static FormShengchan g_FormShengchan = null;
        public static FormChangduan g_FormChangduan = null;

        #endregion

        #region 从接口调用

        /// <summary>
        /// 排水行业 - 横向布置图
        /// </summary>
        [CommandMethod("R1PipePlanDataGet")]
        public void R1PipePlanDataGet()
        {
            // ShowModelessWindow returns at once, so the command ends while the window stays open
            // and the user can keep picking in the drawing.
            g_FormPipeCollectHorizon = new FormPipeCollectHorizon();
            Application.ShowModelessWindow(g_FormPipeCollectHorizon);
        }

        /// <summary>
        /// 排水行业 - 纵向布置图
        /// </summary>
        [CommandMethod("R1PipeVerticelDataGet")]
        public void R1PipeVerticelDataGet()
        {
            g_FormPipeCollectVertical = new FormPipeCollectVertical();
            Application.ShowModelessWindow(g_FormPipeCollectVertical);
        }

        /// <summary>
        /// 排水行业 - 横向或纵向生成bdb
        /// </summary>
        [CommandMethod("R1PipePlanOutPutBdb")]
        public void R1PipePlanOutPutBdb()
        {
            // The document is fetched before the try block so the catch block can report errors on
            // its command line.
            Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
            try
            {
                // The horizontal temp file is read into the shared OutputBdbManager.m_totalData by
                // ref. The vertical lists merged below are then placed on whatever object
                // totalData refers to after that read.
                MeldaVel.TotalData totalData = OutputBdbManager.m_totalData;
                // If this check returns false, the command stops before any temp file is read or
                // any dialog is shown.
                if (!OutputBdbManager.Merge2Bdb_IsExported_Pipe(BdbProfessionType.e_Pipe_H))
                {
                    return;
                }
                // sTmpFileName is filled by ref for the horizontal ("平面") file, then overwritten
                // by the lookup for the vertical ("纵断") file.
                string sTmpFileName = "";
                OutputBdbManager.GetTmpFileNameByType(BdbProfessionType.e_Pipe_H, "平面", ref sTmpFileName);
                OutputBdbManager.ReadTmpFileToStruct(sTmpFileName, ref totalData);

                OutputBdbManager.GetTmpFileNameByType(BdbProfessionType.e_Pipe_V, "纵断", ref sTmpFileName);
                // The vertical file goes into a separate object so reading it cannot overwrite the
                // horizontal data already in totalData.
                MeldaVel.TotalData totalData2 = new MeldaVel.TotalData();
                OutputBdbManager.ReadTmpFileToStruct(sTmpFileName, ref totalData2);

                //Merge Vertical
                totalData.listPipeVerticle_Zhuanghao = totalData2.listPipeVerticle_Zhuanghao;
                // Only the three vertical lists are carried over. Anything else read from the
                // vertical file is dropped along with totalData2.
                totalData.listPipeVerticle_Inter = totalData2.listPipeVerticle_Inter;
                totalData.listPipeVerticle_Merge = totalData2.listPipeVerticle_Merge;

                // The self-check dialog is modal, so execution waits here until it closes. Its
                // IsExport flag alone decides whether the merge runs.
                SelfCheck frm = SelfCheck.GetInstance(totalData, true);
                frm.WindowState = System.Windows.WindowState.Normal;
                frm.ShowDialog();
                if (frm.IsExport)
                {
                    // The merge is keyed by the horizontal profession type and the project name
                    // taken from the merged data.
                    OutputBdbManager.Merge2Bdb_PipeLine(BdbProfessionType.e_Pipe_H, totalData.sProjectName);
                }
                else
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the lookups, reads, dialog or merge ends the command without
                // an export. Only its message is printed.
                mdiActiveDocument.Editor.WriteMessage("\n捕捉到异常：");
                mdiActiveDocument.Editor.WriteMessage(ex.Message);
            }
        }


        /// <summary>
        /// 燃气行业 - 单位工程基本信息
        /// </summary>
        [CommandMethod("R1FactoryDataGet")]
        public void R1FactoryDataGet()
        {
            g_FormFactoryCollect = new FormFactoryCollect();
            Application.ShowModelessWindow(g_FormFactoryCollect);
        }

        /// <summary>
        /// 燃气行业 - 管线年度出水量统计表
        /// </summary>
        [CommandMethod("R2FactoryDataGet")]
        public void R2FactoryDataGet()
        {
            // R2FactoryDataGet opens the same window type as R1FactoryDataGet and overwrites the
            // same static field.
            g_FormFactoryCollect = new FormFactoryCollect();
            Application.ShowModelessWindow(g_FormFactoryCollect);
        }



        //燃气行业 - 单位工程基本信息 - 平面图
        [CommandMethod("R1GarPlan")]
        public void R1GarPlan()
        {
            g_FormCollectGalleryPlan = new FormCollectGalleryPlan();
            Application.ShowModelessWindow(g_FormCollectGalleryPlan);
        }
        //燃气行业 - 单位工程基本信息 - 燃气管横向布置图
        [CommandMethod("R1Ga1DataGet")]
        public void R1Ga1DataGet()
        {
            g_ShowExtendPropertyControl = new FormGalleryCollectHorizon();
            Application.ShowModelessWindow(g_ShowExtendPropertyControl);
        }
        //燃气行业 - 单位工程基本信息 - 燃气管纵向布置图
        [CommandMethod("R1Ga2DataGet")]
        public void R1Ga2DataGet()
        {
            g_FormGalleryCollectVertical = new FormGalleryCollectVertical();
            Application.ShowModelessWindow(g_FormGalleryCollectVertical);
        }

        [CommandMethod("GalerryOutPutBdb")]
        public void GalerryOutPutBdb()
        {
            // Three temp files are merged here. The plan file goes into the shared object, the
            // cross-section file into totalData2, and the longitudinal file into totalData3. The
            // check below uses the horizontal type, while the first read uses the plan type.
            MeldaVel.TotalData totalData = OutputBdbManager.m_totalData;
            Document mdiActiveDocument = Application.DocumentManager.MdiActiveDocument;
            try
            {
                if (!OutputBdbManager.Merge2Bdb_IsExported_Gallery(BdbProfessionType.e_Gallery_H))
                {
                    return;
                }
                string sTmpFileName = "";
                OutputBdbManager.GetTmpFileNameByType(BdbProfessionType.e_Gallery_Plan, "平面", ref sTmpFileName);
                OutputBdbManager.ReadTmpFileToStruct(sTmpFileName, ref totalData);
                // From the cross-section ("横断") data, listSectionInfo and the two listPipeVerticle
                // lists replace those in the merged object.
                OutputBdbManager.GetTmpFileNameByType(BdbProfessionType.e_Gallery_H, "横断", ref sTmpFileName);
                MeldaVel.TotalData totalData2 = new MeldaVel.TotalData();
                OutputBdbManager.ReadTmpFileToStruct(sTmpFileName, ref totalData2);
                //Merge Horizon
                totalData.listSectionInfo = totalData2.listSectionInfo;
                totalData.listPipeVerticle_Inter = totalData2.listPipeVerticle_Inter;
                totalData.listPipeVerticle_Merge = totalData2.listPipeVerticle_Merge;
                //Merge Vertical
                OutputBdbManager.GetTmpFileNameByType(BdbProfessionType.e_Gallery_V, "纵断", ref sTmpFileName);
                MeldaVel.TotalData totalData3 = new MeldaVel.TotalData();
                OutputBdbManager.ReadTmpFileToStruct(sTmpFileName, ref totalData3);
                // The gas longitudinal lists come from the third file, so the merged object ends
                // up with plan data plus lists from both section files.
                totalData.listGarVerticle_Zhuanghao = totalData3.listGarVerticle_Zhuanghao;
                totalData.listGarVerticle_Inter = totalData3.listGarVerticle_Inter;
                totalData.listGarVerticle_Merge = totalData3.listGarVerticle_Merge;
                // As with the pipe export, nothing is written unless the modal self-check dialog
                // sets IsExport.
                SelfCheck frm = SelfCheck.GetInstance(totalData, true);
                frm.WindowState = System.Windows.WindowState.Normal;
                frm.ShowDialog();
                if (frm.IsExport)
                {
                    // The export is keyed by the horizontal gallery type, although data from all
                    // three files was merged.
                    OutputBdbManager.Merge2Bdb_Gallery(BdbProfessionType.e_Gallery_H, totalData.sProjectName);
                }
                else
                {
                    return;
                }
            }
            catch (System.Exception ex)
            {
                mdiActiveDocument.Editor.WriteMessage("\n捕捉到异常：");
                mdiActiveDocument.Editor.WriteMessage(ex.Message);
            }
        }

        //燃气行业 - 单位工程基本信息 - 燃气管横向布置图 - 导出bdb结构数据
        [CommandMethod("R1Ga1OutPutBdb")]
        public void R1Ga1OutPutBdb()
        {
            // This command calls Merge2Bdb directly, without the temp-file merge or the self-check
            // dialog.
            OutputBdbManager.Merge2Bdb(BdbProfessionType.e_Gallery_H);
        }



        //桥梁
        //桥梁 - 1.总貌图
        [CommandMethod("R1BriagePlan")]
        public void R1BriagePlan()
        {
            g_FormCollectBriagePlan = new FormCollectBriagePlan();
            Application.ShowModelessWindow(g_FormCollectBriagePlan);
        }

        //桥梁 - 1.总貌图 - 导出bdb结构数据
        [CommandMethod("R1BriageOutPutBdb")]
        public void R1BriageOutPutBdb()
        {
            // Same direct path for the bridge type: no self-check dialog runs first.
            OutputBdbManager.Merge2Bdb(BdbProfessionType.e_Bridge_H);
        }



        //道路
        //道路 - 1.城市道路
        [CommandMethod("R1CityRoad")]
        public void R1CityRoad()
        {
            g_FormCollectRoadPlan = new FormCollectRoadPlan();
            Application.ShowModelessWindow(g_FormCollectRoadPlan);
        }

        //道路 - 1.高速公路
        [CommandMethod("R1Highway")]
        public void R1Highway()
        {
            g_FormCollectHighway = new FormCollectHighway();
            Application.ShowModelessWindow(g_FormCollectHighway);
        }


        //河道
        //河道 - 1.总平面图
        [CommandMethod("R1RiverPlan")]
        public void R1RiverPlan()
        {
            g_FormCollectRiverPlan = new FormRiverNew();
            Application.ShowModelessWindow(g_FormCollectRiverPlan);
        }

        //河道 - 1.总平面图 - 导出bdb结构数据
        [CommandMethod("R1RiverOutPutBdb")]
        public void R1RiverOutPutBdb()
        {
            // Direct river-plan export, again without the self-check dialog.
            OutputBdbManager.Merge2Bdb(BdbProfessionType.e_River_Plan);
        }

        //地铁
        //地铁 - 车站总平面
        [CommandMethod("R1MainStation_1")]
        public void R1MainStation_1()
        {
            // The subway commands below each open a different window type in the same modeless
            // pattern.
            g_FormStation1 = new FormStation1();
            Application.ShowModelessWindow(g_FormStation1);
           
        }
        //地铁     - 区间段综合图
        [CommandMethod("R1Range_1")]
        public void R1Range_1()
        {
            g_FormManyRange = new FormManyRange();
            Application.ShowModelessWindow(g_FormManyRange);

        }
        //地铁 - 车辆段总体设计综合图
        [CommandMethod("R1Car_1")]
        public void R1Car_1()
        {
            g_FormManyCar = new FormManyCar();
            Application.ShowModelessWindow(g_FormManyCar);

        }
        //地铁 - 附属设施综合图
        [CommandMethod("R1Attatch_1")]
        public void R1Attatch_1()
        {
            g_FormManyAttatch = new FormManyAttatch();
            Application.ShowModelessWindow(g_FormManyAttatch);
        }
        //地铁 - 1地下站_总平面图
        [CommandMethod("R1MainStation")]
        public void R1MainStation()
        {
            g_FormUnderStationMain = new FormUnderStationMain();
            Application.ShowModelessWindow(g_FormUnderStationMain);
        }

        //地铁 - 2车站附属工程
        [CommandMethod("R1AttatchStation")]
        public void R1AttatchStation()
        {
            g_FormUnderStationAttatch = new FormUnderStationAttatch();
            Application.ShowModelessWindow(g_FormUnderStationAttatch);
        }
        //地铁 - 3地面站
        [CommandMethod("R1GroundStation")]
        public void R1GroundStation()
        {
            g_FormGroundStation = new FormGroundStation();
            Application.ShowModelessWindow(g_FormGroundStation);
        }
        //地铁 - 4区间附属工程
        [CommandMethod("R1RangeAttatch")]
        public void R1RangeAttatch()
        {
            g_FormRangeAttatch = new FormRangeAttatch();
            Application.ShowModelessWindow(g_FormRangeAttatch);
        }
        //地铁 - 5地下区间总体方案图
        [CommandMethod("R1UnderRange")]
        public void R1UnderRange()
        {
            g_FormUnderRange = new FormUnderRange();
            Application.ShowModelessWindow(g_FormUnderRange);
        }
        //地铁 - 6高架区间总体方案图
        [CommandMethod("R1HighLevelRange")]
        public void R1HighLevelRange()
        {

            g_FormGaojiaRange = new FormGaojiaRange();
            Application.ShowModelessWindow(g_FormGaojiaRange);
        }

        [CommandMethod("R1RoadRange")]
        public void R1RoadRange()
        { 
            // FormRoadBase and FormRoadBaseV are opened by separate commands and kept in separate
            // fields.
            g_FormRoadBase = new FormRoadBase();
            Application.ShowModelessWindow(g_FormRoadBase);
        }
        [CommandMethod("R1RoadRangeV")]
        public void R1RoadRangeV()
        {
            g_FormRoadBaseV = new FormRoadBaseV();
            Application.ShowModelessWindow(g_FormRoadBaseV);
        }
        #endregion
      

        #region 地铁



        [CommandMethod("R1CarBaseStation")]
        public void R1CarBaseStation()
        {
            g_FormCollectRailCar = new FormCollectRailCar();
            Application.ShowModelessWindow(g_FormCollectRailCar);
        }

        [CommandMethod("R1FormCollectRailSubAll")]
        public void R1FormCollectRailSubAll()
        {
            g_FormCollectRailSubAll = new FormCollectRailSubAll();
            Application.ShowModelessWindow(g_FormCollectRailSubAll);
        }
        [CommandMethod("R1FormCollectRailSubv")]
        public void R1FormCollectRailSubv()
        {
            g_FormCollectRailSubV = new FormCollectRailSubV();
            Application.ShowModelessWindow(g_FormCollectRailSubV);
        }
        //公路 - 1.高速公路 - 导出bdb结构数据
        [CommandMethod("OutPutBdb_RoadBase")]
        public void OutPutBdb_RoadBase()
        {
         
                // This command exports type e_Railway_RoadRangeH directly, without the self-check
                // dialog.
                OutputBdbManager.Merge2Bdb(BdbProfessionType.e_Railway_RoadRangeH);
      
        }
        #endregion

        #region 地铁站房




        /// <summary>
        /// 厂段站房
        /// </summary>
        [CommandMethod("R1RailWay_Zhanfang")]
        public void R1RailWay_Zhanfang()
        {
            g_FormZhanfang = new FormZhanfang();
            Application.ShowModelessWindow(g_FormZhanfang);
        }
        /// <summary>
        /// 生产用房
        /// </summary>
        [CommandMethod("R1RailWay_Shengchan")]
        public void R1RailWay_Shengchan()
        {
            g_FormShengchan = new FormShengchan();
            Application.ShowModelessWindow(g_FormShengchan);
        }
        /// <summary>
        /// 厂段办公楼图纸 
        /// </summary>
        [CommandMethod("R1RailWay_Changzhan")]
        public void R1RailWay_Changzhan()
        {
            g_FormChangduan = new FormChangduan();
            Application.ShowModelessWindow(g_FormChangduan);
        }


        #endregion
        #region 导出承诺文件

        [CommandMethod("OutPromiseFile")]
        public void OutPromiseFile()
        {
            // ShowDialog blocks the command until the window is closed.
            WndPromiseFile aWnd = new WndPromiseFile();
            aWnd.ShowDialog();
        }

        #endregion

        #region 市政
        [CommandMethod("ArcDemo")]
        public void arcDemo()
        {
            // AutoCAD arcs run counterclockwise from StartAngle to EndAngle, in radians. From
            // -0.785… to 0.785… (±π/4), this gives a 90° arc of radius 20 that straddles the
            // positive X axis around the origin.
            Arc arc1 = new Arc();
            arc1.Center = new Point3d(0, 0, 0);
            arc1.StartAngle = -0.7853981633974483;
            arc1.EndAngle = 0.7853981633974483;
            arc1.Radius = 20;

            // This overload takes center, radius, start angle and end angle. The angles are
            // produced by BaseTool.dgree2Angle from 45 and 90.
            Arc arc2 = new Arc(new Point3d(50, 50, 0), 20, BaseTool.dgree2Angle(45), BaseTool.dgree2Angle(90));

            // This overload also takes a normal vector. (0,0,1) keeps the arc in the XY plane,
            // sweeping from π/4 to π/2 with radius 20 around (100,100).
            Arc arc3 = new Arc(new Point3d(100, 100, 0),
                new Vector3d(0, 0, 1), 20,
                0.7853981633974483, 1.5707963267948966);

            Database db = HostApplicationServices.WorkingDatabase;
            // All three arcs are added to the working database's model space in one call.
            AddEntity2ModelSpaceTool.Add(db, new Entity[] { arc1, arc2, arc3 });
        }

        //查看打印签章信息
        [CommandMethod("ppinfo")]
        public void exportplinfo()
        {
            // The initial Value2 is replaced by the serialized signature model before the dialog
            // is shown.
            PlotInfoWindow pw = new PlotInfoWindow();
            pw.Value2 = "nihoa";
            //获取当前编辑文档
            DocumentLock alock = Application.DocumentManager.MdiActiveDocument.LockDocument();
            //获取当前编辑文档
            Document doc = Application.DocumentManager.MdiActiveDocument;
            //获取当前编辑文档的数据库
            Database db = doc.Database;
            //开启一个事务

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                #region 图纸签章模型
                // GetSignatureModel returns null if reading the current layout throws, so the
                // serialized string is built from whatever it returned.
                SignatureModel model1 = GetSignatureModel(trans);
                string sStr1 = JsonClass.ModelToString(model1);
                pw.Value2 = sStr1;
                #endregion

                // The transaction only reads the layout, so committing it changes nothing in the
                // drawing.
                trans.Commit();
            }

            // The document lock is released before the modal dialog opens, so the drawing is not
            // held locked while the dialog is on screen.
            alock.Dispose();
            pw.ShowDialog();
        }


        /// <summary>
        /// 获取当前文档的所有文字
        /// </summary>
        /// <returns></returns>
        public List<DBText> GetText()
        {
            // SelectAll scans the whole drawing without prompting the user. The filter keeps only
            // entities matching both pairs.
            List<DBText> listText = new List<DBText>();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // DXF group code 0 filters by entity type, so only single-line TEXT is matched and
            // MTEXT is excluded. Group code 8 filters by layer name.
            TypedValue[] filList = new TypedValue[2] {
            new TypedValue(0, "TEXT"),
            new TypedValue(8, "污水主管"),
        };

            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult res = ed.SelectAll(filter);
            // When nothing matches, the status is not OK and the method returns an empty list.
            if (res.Status == PromptStatus.OK)
            {
                ObjectId[] ids = res.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    // ObjectId.GetObject opens the object through the database's top transaction,
                    // so this method must be called while a transaction is active, as
                    // GetBlockRefData does.
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    // The filter admits only TEXT entities, so every returned id opens as a
                    // DBText.
                    DBText atr = (DBText)obj;
                    listText.Add(atr);

                }
            }
            return listText;
        }

        /// <summary>
        /// Takes the straight midpoint of the polyline's start and end points, not a point along
        /// its path, and picks the text whose insertion Position is closest in 3D.
        /// </summary>
        public bool GetNearrestText(Polyline pline, List<DBText> listText, out string sText)
        {
            sText = "";
            // Example: start (0,0,0) and end (10,0,0) give a midpoint of (5,0,0). A text at
            // (5,3,0) (distance 3) then wins over one at (20,0,0) (distance 15).
            Point3d ptMid = new Point3d((pline.StartPoint.X + pline.EndPoint.X) * 0.5,
                (pline.StartPoint.Y + pline.EndPoint.Y) * 0.5,
                (pline.StartPoint.Z + pline.EndPoint.Z) * 0.5);

            // The sentinel distance means texts farther than 999999999 units are never chosen. The
            // strict comparison keeps the first text found when distances tie.
            int iMinIndex = 0; double fDis = 999999999; double fTmp;
            for (int i = 0; i < listText.Count; i++)
            {
                fTmp = listText[i].Position.DistanceTo(ptMid);
                if (fTmp < fDis)
                {
                    fDis = fTmp;
                    iMinIndex = i;
                    sText = listText[i].TextString;
                }
            }
            // The result is true in every case, including an empty list. A missing match shows
            // only as sText staying empty.
            return true;
        }
        #endregion

        #region 工厂化
        //燃气管线
        [CommandMethod("cmdCollectFactory")]
        public void cmdCollectFactory()
        {
            // Opens the factory collection window modeless and keeps it in g_FormCollectFactory.
            g_FormCollectFactory = new FormCollectFactory();
            Application.ShowModelessWindow(g_FormCollectFactory);
        }
        #endregion

        #region 燃气管线
        //燃气管线
        [CommandMethod("cmdCollectGallery")]
        public void cmdCollectGallery()
        {
            g_FormCollectGallery = new FormCollectGallery();
            Application.ShowModelessWindow(g_FormCollectGallery);
        }
        #endregion

        #region 河道
        //河道
        [CommandMethod("cmdCollectRiver")]
        public void cmdCollectRiver()
        {
            g_FormCollectRiverPlan = new FormRiverNew();
            Application.ShowModelessWindow(g_FormCollectRiverPlan);
        }
        #endregion

        #region 桥梁
        //桥梁
        [CommandMethod("cmdCollectBriage")]
        public void cmdCollectBriage()
        {
            g_FormCollectBriage = new FormCollectBriage();
            Application.ShowModelessWindow(g_FormCollectBriage);
        }
        #endregion

        #region 道路
        //道路
        [CommandMethod("cmdCollectRoad")]
        public void cmdCollectRoad()
        {
            g_FormCollectRoad = new FormCollectRoad();
            Application.ShowModelessWindow(g_FormCollectRoad);
        }
        #endregion

        #region 地铁
        //地铁
        [CommandMethod("cmdCollectRailway")]
        public void cmdCollectRailway()
        {
            g_FormCollectRailway = new FormCollectRailway();
            Application.ShowModelessWindow(g_FormCollectRailway);
        }
        #endregion

        #region 排水行业

        //排水               
        [CommandMethod("cmdCollectPipe")]
        public void cmdCollectPipe()
        {
            // Opens the drainage collection window. exportbdbFun later reads FormCollectPipe.list
            // when building the BDB data.
            g_FormCollectPipe = new FormCollectPipe();
            Application.ShowModelessWindow(g_FormCollectPipe);
        }
        /// <summary>
        /// The lock and transaction let GetText and the GetObject calls below open objects in the
        /// active document. Every id must refer to a Polyline, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private void GetBlockRefData(Database db, ObjectId[] ids)
        {
            DocumentLock alock = Application.DocumentManager.MdiActiveDocument.LockDocument();
            //获取当前编辑文档
            Document doc = Application.DocumentManager.MdiActiveDocument;
            //获取当前编辑文档的数据库
            Database db2 = doc.Database;

            //开启一个事务
            using (Transaction trans = db2.TransactionManager.StartTransaction())
            {
                // The text list is collected once, and every polyline is matched against the same
                // list.
                List<DBText> listText = GetText();

                for (int i = 0; i < ids.Length; i++)
                {
                    Polyline polyline = (Polyline)ids[i].GetObject(OpenMode.ForRead);

                    string sText = "";
                    GetNearrestText(polyline, listText, out sText);

                }

                trans.Commit();

            }
            alock.Dispose();

        }


        #endregion


        /// <summary>
        /// 设置的层隐藏
        /// </summary>
        /// <param name="db"></param>
        /// <param name="layerName"></param>
        /// <returns></returns>
        public bool SetLayerHide(Database db, string layerName)
        {
            // The layer table is opened through db.LayerTableId.GetObject, which relies on the
            // transaction started here being the top transaction.
            using (Transaction Trans = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = db.LayerTableId.GetObject(OpenMode.ForRead) as LayerTable;
                if (lt.Has(layerName))
                {
                    // IsOff turns the layer off for display. Its entities stay in the drawing and
                    // keep their layer.
                    LayerTableRecord ltr = Trans.GetObject(lt[layerName], OpenMode.ForWrite) as LayerTableRecord;
                    ltr.IsOff = true;//隐藏这个层
                    Trans.Commit();
                    return true;
                }
                else
                {
                    // Leaving without Commit disposes the transaction and aborts it, so a missing
                    // layer changes nothing.
                    return false;
                }
            }
        }


        /// <summary>
        ///  //根据选择的对象所在图档的层拿到层名，然后隐藏对应层
        /// </summary>
        [CommandMethod("hhll")]
        public void HideLayerByEntity()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // The loop repeats picks until SelectEntity.Select returns null. An exception on one
            // pick is printed and the loop continues, and SetLayerHide's result is not checked.
            while (true)
            {
                Entity ent = SelectEntity.Select("\n 请选择一个实体");
                if (ent == null)
                {
                    break;
                }

                try
                {
                    SetLayerHide(db, ent.Layer);
                }
                catch (System.Exception ex)
                {
                    doc.Editor.WriteMessage("\n捕捉到异常：");
                    doc.Editor.WriteMessage(ex.Message);
                }

            }

        }


        [CommandMethod("GetSzVersion")]
        public void GetSzVersion()
        {
            // The version text comes from CProjectInfo.CADPlugVersion and is printed between two
            // newlines on the command line.
            CProjectInfo info = new CProjectInfo();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.Editor.WriteMessage("\n");
            doc.Editor.WriteMessage("当前市政电子报建插件的版本为：" + info.CADPlugVersion);
            doc.Editor.WriteMessage("\n");
        }

        #region 设置pdf使用期限
        /// <summary>
        /// 设置pdf使用期限
        /// </summary>
        [CommandMethod("setpdf")]
        public void SetPdfLicense()
        {
            // Modal dialog: the command returns only after the window closes.
            WndSetLicenseToPdf aWnd = new WndSetLicenseToPdf();
            aWnd.ShowDialog();
        }
        #endregion

        /// <summary>
        ///  //根据选择的对象所在图档的层拿到层名.
        /// </summary>
        [CommandMethod("getlayer")]
        public void GetLayer()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Each pick overwrites the clipboard with the latest layer name. The echo has no
            // newline, so successive names run together on the command line.
            while (true)
            {
                Entity ent = SelectEntity.Select("\n 请选择一个实体");
                if (ent == null)
                {
                    break;
                }


                Clipboard.SetDataObject(ent.Layer);
                doc.Editor.WriteMessage(ent.Layer);
            }

        }

        /// <summary>
        /// Returns false only when the layer does not exist. If the layer is already current, the
        /// transaction is disposed without Commit and true is still returned.
        /// </summary>
        public bool SetCurrentLayer(Database db, string layerName)
        {
            using (Transaction Trans = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = Trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (!lt.Has(layerName))
                {
                    return false;
                }
                if (db.Clayer != lt[layerName])
                {
                    db.Clayer = lt[layerName];  //设置为当前图层
                    Trans.Commit();
                }

            }

            return true;
        }


      
        /// <summary>
        ///  //根据选择的对象所在图档的层拿到层名，然后设置为当前
        /// </summary>
        [CommandMethod("setclayer")]
        public void SetCurrentLayerBySelectEntity()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Same pick loop as HideLayerByEntity: it ends when Select returns null, and per-pick
            // exceptions are reported without stopping it.
            while (true)
            {
                Entity ent = SelectEntity.Select("\n 请选择一个实体");
                if (ent == null)
                {
                    break;
                }

                try
                {
                    SetCurrentLayer(db, ent.Layer);
                }
                catch (System.Exception ex)
                {
                    doc.Editor.WriteMessage("\n捕捉到异常：");
                    doc.Editor.WriteMessage(ex.Message);
                }

            }

        }

        #region 导出bdb
        /// <summary>
        /// 等待pdf打印完成后生成bdb文件
        /// </summary>
        [CommandMethod("szDealBdb")]
        public void exportbdbFun()
        {
            // SetIsOk returns a non-empty message when the layout is not set up for PDF window
            // plotting. In that case the command shows the message and stops before any progress
            // UI appears.
            string sErr = SetIsOk();
            if (!string.IsNullOrEmpty(sErr))
            {
                MessageBox.Show(sErr);
                return;
            }

            // The ticker thread adds 2 every 500 ms while Value is below 90. From a starting value
            // of 0 that is 45 steps, about 22.5 seconds; the waiting thread later jumps it to 100.
            bDBProgressBar = new BDBProgressBar();
            bDBProgressBar.Show();
            threadBDB = new System.Threading.Thread(() =>
            {
                do
                {
                    System.Threading.Thread.Sleep(500);
                    bDBProgressBar.Value += 2;
                } while (bDBProgressBar.Value < 90);
            });
            threadBDB.Start();

            // The waiting thread looks for the PDF at this fixed path once plotting ends, and the
            // BDB is written beside it at another fixed path.
            string pathPdf = "e:\\output.pdf";
            // Inside MainClass, the unqualified name resolves to the nested MainClass.TotalData,
            // not MeldaVel.TotalData used by the merge commands.
            TotalData totalData = new TotalData();
            totalData.ExportBDBTime = DateTime.Now.ToLocalTime().ToString();
            // ToList copies both collections, so later edits in the windows do not change this
            // export. Pipes from MainWindow.list come first, followed by FormCollectPipe.list.
            totalData.listPipes = new List<CPipeInfo>(MainWindow.list.ToList());
            totalData.listPipes.AddRange(FormCollectPipe.list.ToList());

            // The lock and transaction are needed only to read the current layout's plot settings
            // for the signature model.
            DocumentLock alock = Application.DocumentManager.MdiActiveDocument.LockDocument();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                totalData.SignatureContent = GetSignatureModel(trans);
                trans.Commit();
            }
            alock.Dispose();

            // Serialization happens here on the command thread, so the background thread works
            // only with this finished string and never touches the drawing.
            string mergeStr = JsonClass.ModelToString(totalData);
            string pathBdb = "e:\\output.bdb";
            string projectName = "";
            if (g_MainWindow != null)
            {
                projectName = g_MainWindow.ProjectName.Text;
            }

            // The thread polls PlotFactory.ProcessPlotState every 100 ms until it reports
            // NotPlotting. If no plot is running when it starts, it continues at once.
            new System.Threading.Thread(() =>
            {
                //等待打印结束
                do
                {
                    System.Threading.Thread.Sleep(100);
                } while (PlotFactory.ProcessPlotState != ProcessPlotState.NotPlotting);

                // A missing PDF after plotting ends is treated as a failed export.
                if (System.IO.File.Exists(pathPdf))
                {
                    // A short pause before SetBdbFile reads the PDF that plotting has just
                    // finished.
                    System.Threading.Thread.Sleep(500);
                    // SetBdbFile receives the PDF path, target path, a key string, the JSON
                    // payload, the project name and a fixed string. Only its bool result decides
                    // which message appears.
                    bool bOk = GenerateBDB.SetBdbFile(pathPdf, pathBdb, "BDB_KEY_PLACEHOLDER", mergeStr, projectName, "ccc");
                    // The bar belongs to the UI thread, so its final value and its closing are
                    // marshalled through Dispatcher.Invoke. The 1500 ms pause keeps the full bar
                    // visible before it closes.
                    bDBProgressBar.Dispatcher.Invoke(new Action(() =>
                    {
                        bDBProgressBar.Value = 100;
                    }));
                    System.Threading.Thread.Sleep(1500);
                    bDBProgressBar.Dispatcher.Invoke(new Action(() =>
                    {
                        bDBProgressBar.Close();
                    }));
                    System.Threading.Thread.Sleep(500);
                    if (bOk)
                    {
                        MessageBox.Show("导出【" + pathBdb + "】成功！");
                    }
                    else
                    {
                        MessageBox.Show("导出【" + pathBdb + "】失败！");
                    }
                }
                else
                {
                    // On this path the bar is closed without ever being set to 100.
                    bDBProgressBar.Dispatcher.Invoke(new Action(() =>
                    {
                        bDBProgressBar.Close();
                    }));
                    MessageBox.Show("导出【" + pathBdb + "】失败！");
                }
            }).Start();
        }

        /// <summary>
        /// 将当前图纸打印为jpg
        /// </summary>
        public void PrintCADToJPG()
        {
            // Any previous JPG at this fixed path is deleted first, so the file found after
            // plotting comes from this run.
            string sJpgFileName = "d:\\a.jpg";
            if (System.IO.File.Exists(sJpgFileName))
            {
                System.IO.File.Delete(sJpgFileName);
            }

            Document doc = Application.DocumentManager.MdiActiveDocument;
            AcadDocument ThisDrawing = (AcadDocument)doc.GetAcadDocument();

            // The layout settings below apply to ThisDrawing.ActiveLayout, so a drawing in paper
            // space is switched to model space first.
            AcActiveSpace oldActive = ThisDrawing.ActiveSpace;
            //切换为模型空间
            if (oldActive == AcActiveSpace.acPaperSpace)
            {
                ThisDrawing.MSpace = true;
                ThisDrawing.ActiveSpace = AcActiveSpace.acModelSpace;
            }

            //先禁用“后台处理打印对话框”
            ThisDrawing.SetVariable("BACKGROUNDPLOT", 0);
            // Zooming to extents before plotting with acExtents makes the plotted area cover the
            // whole drawing.
            ThisDrawing.Application.ZoomExtents();

            ThisDrawing.ActiveLayout.ConfigName = "PublishToWeb JPG.pc3";

            // The first media name containing "2000.00" is chosen. If none matches, the media set
            // on the layout stays as it was.
            string[] mediaNames = (string[])ThisDrawing.ActiveLayout.GetCanonicalMediaNames();
            foreach (string mn in mediaNames)
            {
                if (mn.Contains("2000.00"))
                {
                    ThisDrawing.ActiveLayout.CanonicalMediaName = mn;//纸张
                    break;
                }
            }
            ThisDrawing.ActiveLayout.CenterPlot = true; //打印居中
            ThisDrawing.ActiveLayout.PlotType = AcPlotType.acExtents; //打印范围
            ThisDrawing.ActiveLayout.UseStandardScale = true; //选中布满图纸
            ThisDrawing.ActiveLayout.StandardScale = AcPlotScale.acScaleToFit;//布满图纸
            ThisDrawing.ActiveLayout.StyleSheet = "acad.ctb"; //打印样式tb
            ThisDrawing.ActiveLayout.PlotRotation = AcPlotRotation.ac0degrees;

            ThisDrawing.Plot.QuietErrorMode = true; //是否弹出错误提示信息
            ThisDrawing.Plot.NumberOfCopies = 1; //打印份数

            // The device information is refreshed after the configuration, media and scale changes
            // so the plot uses them.
            ThisDrawing.ActiveLayout.RefreshPlotDeviceInfo();

            //打印到文件
            ThisDrawing.Plot.PlotToFile(sJpgFileName, "PublishToWeb JPG.pc3");
        }

        /// <summary>
        /// 检查当前布局的打印机和打印范围
        /// </summary>
        /// <returns>错误信息，为空表示设置正确</returns>
        public static string SetIsOk()
        {
            // Returns an empty string when the current layout's plotter is exactly "DWG To
            // PDF.pc3" (case-sensitive) and its plot type is Window. Otherwise it returns a prompt
            // in Chinese.
            string sErr = string.Empty;
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    LayoutManager lm = LayoutManager.Current;
                    // The current layout name from LayoutManager is turned into an id and opened
                    // read-only in this transaction.
                    Layout layout = trans.GetObject(lm.GetLayoutId(lm.CurrentLayout), OpenMode.ForRead) as Layout;
                    if (layout.PlotConfigurationName != "DWG To PDF.pc3" || layout.PlotType != Autodesk.AutoCAD.DatabaseServices.PlotType.Window)
                    {
                        sErr = "请设置正确的打印机/绘图仪名称和打印范围！";
                    }
                    else
                    {
                        sErr = string.Empty;
                    }
                }
                catch (System.Exception ex)
                {
                    // If reading the layout throws, the message is shown and sErr stays empty, so
                    // the caller treats the check as passed.
                    MessageBox.Show(ex.Message);
                }
                trans.Commit();
            }
            return sErr;
        }

        /// <summary>
        /// 获取当前布局的打印设置作为签章模型
        /// </summary>
        private static SignatureModel GetSignatureModel(Transaction acTrans)
        {
            // Any exception while reading the layout makes the method return null instead of a
            // partial model.
            try
            {
                SignatureModel model = new SignatureModel();
                LayoutManager lm = LayoutManager.Current;
                Layout layout = acTrans.GetObject(lm.GetLayoutId(lm.CurrentLayout), OpenMode.ForRead) as Layout;
                Extents2d area = layout.PlotWindowArea;
                // The plot window corners are stored with the max corner first and the min corner
                // second.
                List<WindowAreaPoint> listPoint = new List<WindowAreaPoint>()
                {
                    new WindowAreaPoint() { X = area.MaxPoint.X, Y = area.MaxPoint.Y },
                    new WindowAreaPoint() { X = area.MinPoint.X, Y = area.MinPoint.Y }
                };
                model.WindowArea = listPoint;
                // The remaining settings are stored through ToString, giving the default text form
                // of the geometry values and enums.
                model.PlotOrigin = layout.PlotOrigin.ToString();
                // CustomPrintScale's denominator is divided by its numerator and printed with
                // three decimals. For example, numerator 1 and denominator 500 give "500.000".
                model.CucstomPrintScale = (layout.CustomPrintScale.Denominator / layout.CustomPrintScale.Numerator).ToString("f3");
                model.PlotRotation = layout.PlotRotation.ToString();
                model.StdScale = layout.StdScale.ToString();
                model.StdScaleType = layout.StdScaleType.ToString();
                model.PlotPaperUnits = layout.PlotPaperUnits.ToString();
                model.PlotPapersize = layout.PlotPaperSize.ToString();
                model.PlotPaperMargins = layout.PlotPaperMargins.ToString();
                return model;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// JSON payload built by exportbdbFun. It is separate from MeldaVel.TotalData, which the
        /// merge commands read from temp files.
        /// </summary>
        public class TotalData
        {
            /// <summary>
            /// Set by exportbdbFun from the local time, formatted with the current culture's
            /// default date-time format.
            /// </summary>
            public string ExportBDBTime { get; set; }

            public string DwgContent { get; set; }

            public string DataContent { get; set; }

            /// <summary>
            /// Holds the combined pipe lists taken from MainWindow.list and FormCollectPipe.list at
            /// export time.
            /// </summary>
            public List<CPipeInfo> listPipes { get; set; }

            /// <summary>
            /// Plot settings of the current layout when exporting. This is null if
            /// GetSignatureModel failed to read them.
            /// </summary>
            public SignatureModel SignatureContent { get; set; }
        }
        #endregion
    }
}
