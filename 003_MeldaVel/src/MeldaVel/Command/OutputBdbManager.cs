/*
 * Packages AutoCAD drawing data into BDB files. A collector for each profession type copies lists
 * from static form fields into the shared static m_totalData, GetSignatureModel records the
 * current layout's plot settings inside a locked transaction, and the layout is plotted to PDF. A
 * worker thread then polls PlotFactory until plotting stops and passes the PDF and two JSON
 * strings (the TotalData and a CProjectInfo header) to GenerateBDB.SetBdbFile, closing a WPF
 * progress window through its dispatcher. InitDataInfo must run before SetDwgToPdf, because the
 * multi-window plot path reads m_totalData.listPlotWindow. The Merge methods zip a per-type folder
 * under ExportForBdb in the roaming application-data directory into a user-chosen .bdb file and
 * put the PDFs beside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using MeldaVel.AppConfig;
using MeldaVel.Command;
using Object = System.Object;
using static MeldaVel.Command.GenerateBDB;
using static MeldaVel.interactive.input.MathKit;
using MeldaVel.WPF;
using MeldaVel.Common;
using foxit.pdf.objects;
using foxit.pdf;

namespace MeldaVel
{
    /// <summary>
    /// Every member used by the export commands is static. The fields m_totalData, m_mergeStr1 and
    /// m_strAllTotalData, and the progress window, are shared by all calls, so each export's
    /// InitDataInfo overwrites whatever the previous export left there.
    /// </summary>
    public class OutputBdbManager
    {
        //全局变量
        private static MeldaVel.WPF.BDBProgressBar bDBProgressBar = null;
        /// <summary>
        /// Holds the progress-animation thread of the latest export. Each export assigns a new one,
        /// and that thread ends by itself once the bar value reaches 90.
        /// </summary>
        private static Thread threadBDB = null;

        private static Thread thread = null;
        /// <summary>
        /// Zips every file in the pipe subfolder of the roaming application-data folder into a .bdb
        /// archive at a path the user picks. When the dialog is cancelled, nothing is written.
        /// </summary>
        public static void exportbdbFun()
        {

            //打印文件路径和生成的bdb路径
            string pathPdf = "e:\\output.pdf";
            string pathBdb = "e:\\output.bdb";

            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);

            //BDB数据写文件路径
            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";
            pathBdb = projectPathName + "pipe\\管线平面.bdb";
            //判断文件是否存在
            Boolean isExist = File.Exists(pathBdb);
            
            pathBdb = projectPathName + "pipe\\管线纵断.bdb";
            //判断文件是否存在
             isExist = File.Exists(pathBdb);

            string otputPath = "";
            // The .bdb filter comes first in the Filter string, so it is the file type selected
            // when the dialog opens.
            SaveFileDialog openFileDialog = new SaveFileDialog();
            openFileDialog.InitialDirectory = "D:\\"; //注意这里写路径时要用c:\\而不是c:\
            openFileDialog.Title = "请选择导出BDB文件路径";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.SupportMultiDottedExtensions = false;
            openFileDialog.Filter = "bdb文件(*.bdb)|*.bdb|所有文件(*.*)|*.*";
            // Cancelling returns here, before any file is deleted or created.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                otputPath = openFileDialog.FileName;
            }
            else
            {
                return;
            }

            // ZipFile.CreateFromDirectory throws an IOException when the destination already
            // exists, so an earlier archive at the chosen path has to be removed first. The save
            // dialog has already asked the user before overwriting.
            if (File.Exists(otputPath))
            {
                File.Delete(otputPath);
            }
            //添加目录下的所有文件到Zip包中。（有压缩层次目录）   
            ZipFile.CreateFromDirectory(projectPathName + "pipe\\", otputPath, CompressionLevel.Optimal, false);


            // This line is reached only when the zip call returns. If the call throws, the
            // exception leaves the method and no message is shown.
            System.Windows.Forms.MessageBox.Show("导出成功！");

        }

        /// <summary>
        /// Exports the pipe plan. It checks the plot settings, fills a local TotalData from
        /// FormPipeCollectHorizon, and plots the current layout to PipeH.pdf in the pipe subfolder.
        /// On a worker thread it then combines that PDF with the JSON into 管线平面.bdb in the same
        /// folder. It does not touch m_totalData or InitDataInfo.
        /// </summary>
        public static void export_plan()
        {
            // SetIsOk returns a non-empty message when the current layout is not set to the DWG To
            // PDF plotter with a Window plot area. In that case the export stops before any file
            // or progress window is created.
            string strAlert=SetIsOk();
            bool bsAlert = !(string.IsNullOrEmpty(strAlert));
            if (bsAlert)
            {
                System.Windows.Forms.MessageBox.Show(strAlert);
                return;
            }

            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);
            
            //BDB数据写文件路径
            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";

            //打印文件路径和生成的bdb路径
            string pathPdf = "e:\\output.pdf";
            string pathBdb = "e:\\output.bdb";
            // CreateDirectory does nothing when the folder already exists, so repeated exports
            // reuse it.
            Directory.CreateDirectory(projectPathName + "pipe\\");
            pathPdf = projectPathName + "pipe\\PipeH.pdf";
            pathBdb = projectPathName + "pipe\\管线平面.bdb";

            //write bdb content

            bDBProgressBar = new MeldaVel.WPF.BDBProgressBar();
            // The window is shown on the calling thread, so its Dispatcher belongs to that thread.
            // The worker below therefore changes the window only through Dispatcher.Invoke.
            bDBProgressBar.Show();
            // Simulated progress: the bar grows by 2 every 500 ms, and the loop stops once the
            // value is at least 90. Starting from 0, that is 45 steps, about 22.5 seconds. The
            // final jump to 100 comes from the worker that writes the .bdb.
            threadBDB = new Thread(() =>
            {
                bool isExist;
                do
                {
                    isExist = (bDBProgressBar.Value >= 90);
                    System.Threading.Thread.Sleep(500);
                    bDBProgressBar.Value += 2;
                    isExist = (bDBProgressBar.Value >= 90);
                } while (!isExist);
            });

            threadBDB.Start();

            Guid guid = new Guid();
            guid = System.Guid.NewGuid();

            // Each list is copied into a new List, so later edits to the form's static lists do
            // not change this snapshot. The element objects themselves are still shared with the
            // form.
            TotalData totalItem = new TotalData();
            totalItem.Init();
            totalItem.listPipes = new List<CPipeInfo>(FormPipeCollectHorizon.listMainPipesInfo.ToList());
            totalItem.listPipesInfo_Merge = new List<CPipeInfo>(FormPipeCollectHorizon.listMainPipesInfo_Merge.ToList());
            totalItem.listCheckWell = new List<CWellInfo>(FormPipeCollectHorizon.listWellInfo.ToList());

            // The document lock is needed because GetSignatureModel opens the current layout for
            // write. The lock is released right after the transaction commits.
            var docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                totalItem.SignatureContent = GetSignatureModel(acTrans);
                acTrans.Commit();
            }
            docLock.Dispose();

            // mergeStr carries the full TotalData JSON. mergeStr1 below carries a CProjectInfo
            // header with the profession type and project name. Both are passed unchanged to
            // SetBdbFile.
            string strTotalDataJson = JsonClass.ModelToString<TotalData>(totalItem);
            byte[] result = Encoding.Default.GetBytes(strTotalDataJson);
            string mergeStr = strTotalDataJson;
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Pipe_H;
            cd.ProjectName = FormPipeCollectHorizon.sProjectName;
            string mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            // With the default type e_Invalid, this is a single PlotToFile of the current layout
            // straight to pathPdf. Its boolean result is not checked here; instead, the worker
            // tests whether the PDF exists.
            SetDwgToPdf(pathPdf);

            // Runs on a separate thread, so the command returns while this waits. It polls
            // PlotFactory every 100 ms until no plot is in progress.
            new Thread(new ThreadStart(() =>
            {
                bool isExist = false;

                do
                {
                    Thread.Sleep(100);
                    isExist = (PlotFactory.ProcessPlotState == ProcessPlotState.NotPlotting);
                } while (!isExist);


                // The existence of the PDF is the only success test for the plot. If the file is
                // missing, the progress window is closed and a failure message naming the .bdb
                // path is shown.
                isExist = System.IO.File.Exists(pathPdf);

                if (isExist)
                {
                    System.Threading.Thread.Sleep(500);
                    string mergeStr2 = "ccc";
                    // Combines the plotted PDF with the TotalData JSON, the project header JSON
                    // and the constant third string into pathBdb, using the fixed key string. A
                    // false return means the .bdb was not produced.
                    bool reval = GenerateBDB.SetBdbFile(pathPdf, pathBdb, "BDB_KEY_PLACEHOLDER", mergeStr, mergeStr1, mergeStr2);

                    // Sets the bar to 100, leaves it visible for 1.5 s, then closes it. Both steps
                    // go through Invoke because the window belongs to the UI thread.
                    bDBProgressBar.Dispatcher.Invoke(new Action(() => { bDBProgressBar.Value = 100; }));
                    Thread.Sleep(1500);
                    bDBProgressBar.Dispatcher.Invoke(new Action(() => { bDBProgressBar.Close(); }));
                    Thread.Sleep(500);

                    if (reval)
                    {
                        System.Windows.Forms.MessageBox.Show("导出成功！");

                        // The intermediate PDF is deleted only on success. After a failed
                        // SetBdbFile it stays in the pipe folder.
                        System.IO.File.Delete(pathPdf);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("导出【" + pathBdb + "】失败！");

                    }
                }
                else
                {
                    bDBProgressBar.Dispatcher.Invoke(new Action(() => { bDBProgressBar.Close(); }));
                    System.Windows.Forms.MessageBox.Show("导出【" + pathBdb + "】失败！");
                }
            })).Start();
  
        }

        /// <summary>
        /// Same flow as export_plan, but for the pipe longitudinal profile. FormPipeCollectVertical
        /// supplies the three station and soil lists, the header uses e_Pipe_V, and the output
        /// files are PipeV.pdf and 管线纵断.bdb in the same pipe subfolder.
        /// </summary>
        public static void export_Verticle()
        {
            string strAlert = SetIsOk();
            bool bsAlert = !(string.IsNullOrEmpty(strAlert));
            if (bsAlert)
            {
                System.Windows.Forms.MessageBox.Show(strAlert);
                return;
            }

            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);

            //BDB数据写文件路径
            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";

            //打印文件路径和生成的bdb路径
            string pathPdf = "e:\\output.pdf";
            string pathBdb = "e:\\output.bdb";
            Directory.CreateDirectory(projectPathName + "pipe\\");
            pathPdf = projectPathName + "pipe\\PipeV.pdf";
            pathBdb = projectPathName + "pipe\\管线纵断.bdb";

            //write bdb content

            bDBProgressBar = new MeldaVel.WPF.BDBProgressBar();
            bDBProgressBar.Show();
            // Same timing as in export_plan: +2 every 500 ms until the value reaches 90.
            threadBDB = new Thread(() =>
            {
                bool isExist;
                do
                {
                    isExist = (bDBProgressBar.Value >= 90);
                    System.Threading.Thread.Sleep(500);
                    bDBProgressBar.Value += 2;
                    isExist = (bDBProgressBar.Value >= 90);
                } while (!isExist);
            });

            threadBDB.Start();

            Guid guid = new Guid();
            guid = System.Guid.NewGuid();

            TotalData totalItem = new TotalData();
            totalItem.Init();
            // These are copies of the three profile lists; the element objects stay shared with
            // the form.
            totalItem.listPipeVerticle_Zhuanghao = new List<CSoilInfo>(FormPipeCollectVertical.listZhuanghaoInfo.ToList());
            totalItem.listPipeVerticle_Inter = new List<CSoilInfo>(FormPipeCollectVertical.listInterDepth.ToList());
            totalItem.listPipeVerticle_Merge = new List<CCoutInfo>(FormPipeCollectVertical.listDumy.ToList());


            // The lock and the transaction serve GetSignatureModel, which opens the current layout
            // for write.
            var docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                totalItem.SignatureContent = GetSignatureModel(acTrans);
                acTrans.Commit();
            }
            docLock.Dispose();

            string strTotalDataJson = JsonClass.ModelToString<TotalData>(totalItem);
            byte[] result = Encoding.Default.GetBytes(strTotalDataJson);
            string mergeStr = strTotalDataJson;
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Pipe_V;
            cd.ProjectName = FormPipeCollectVertical.sProjectName;
            string mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            // Plots the current layout directly to PipeV.pdf. The worker below waits for the plot
            // to end before it checks for the file.
            SetDwgToPdf(pathPdf);

            new Thread(new ThreadStart(() =>
            {
                bool isExist = false;

                do
                {
                    Thread.Sleep(100);
                    isExist = (PlotFactory.ProcessPlotState == ProcessPlotState.NotPlotting);
                } while (!isExist);


                isExist = System.IO.File.Exists(pathPdf);

                if (isExist)
                {
                    System.Threading.Thread.Sleep(500);
                    string mergeStr2 = "ccc";
                    // The success path mirrors export_plan: the bar goes to 100, the window closes
                    // and the PDF is deleted. On failure the PDF remains.
                    bool reval = GenerateBDB.SetBdbFile(pathPdf, pathBdb, "BDB_KEY_PLACEHOLDER", mergeStr, mergeStr1, mergeStr2);

                    bDBProgressBar.Dispatcher.Invoke(new Action(() => { bDBProgressBar.Value = 100; }));
                    Thread.Sleep(1500);
                    bDBProgressBar.Dispatcher.Invoke(new Action(() => { bDBProgressBar.Close(); }));
                    Thread.Sleep(500);

                    if (reval)
                    {
                        System.Windows.Forms.MessageBox.Show("导出成功！");

                        System.IO.File.Delete(pathPdf);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("导出【" + pathBdb + "】失败！");

                    }
                }
                else
                {
                    bDBProgressBar.Dispatcher.Invoke(new Action(() => { bDBProgressBar.Close(); }));
                    System.Windows.Forms.MessageBox.Show("导出【" + pathBdb + "】失败！");
                }
            })).Start();

        }

        #region 文件读写
        /// <summary>
        /// Collector for the factory plan. It sets the header's highlight layer from the layer
        /// configuration for factory polylines and copies four FormFactoryCollect lists into
        /// m_totalData. Unlike the pipe and gallery collectors, it writes no .txt snapshot. It
        /// expects InitDataInfo to have just replaced m_totalData.
        /// </summary>
        public static void InitDataInfo_Factory()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Factory_H;
            cd.ProjectName = FormFactoryCollect.sProjectName;

            //高亮图层
            string hightLightLayer = AppConfigLayerTools.GetLayerconfigname(LayerOperation.LayerdType.e_FactoryPline);
            cd.HighLightLayer = hightLightLayer;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.sProjectName = FormFactoryCollect.sProjectName;
            m_totalData.listFactory_RedLineInfo = new List<CPointInfo>(FormFactoryCollect.listFactory_RedLineInfo.ToList());
            m_totalData.listFactory_BuildingInfo = new List<CNamesInfo>(FormFactoryCollect.listFactory_BuildingInfo.ToList());
            m_totalData.listFactory_JingjiInfo = new List<CNamesInfo>(FormFactoryCollect.listFactory_JingjiInfo.ToList());
            m_totalData.listFactory_DesignInfo = new List<CCoutInfo>(FormFactoryCollect.listFactory_DesignInfo.ToList());
        }
        /// <summary>
        /// Writes the JSON as UTF-8 bytes, which matches the UTF-8 decoding in ReadTmpFileToStruct.
        /// The return value is true in every case.
        /// </summary>
        private static bool WriteToTmpFile(string tempFile, string strTotalDataJson)
        {
            byte[] result = Encoding.UTF8.GetBytes(strTotalDataJson);
            MeldaVel.Command.GenerateBDB.ByteToFile(result, tempFile);

            return true;
        }

        /// <summary>
        /// Reads a snapshot written by WriteToTmpFile back into a TotalData. It returns false only
        /// when FileToByte yields null; on success it replaces the caller's tolInfo with the
        /// deserialized object.
        /// </summary>
        public static bool ReadTmpFileToStruct(string tempFile, ref TotalData tolInfo)
        {
            byte[] cmdData = GenerateBDB.FileToByte(tempFile);
            if (cmdData == null) return false;
            string strJson = Encoding.UTF8.GetString(cmdData);
            tolInfo = JsonClass.StringToModel<TotalData>(strJson);
            return true;
        }
        /// <summary>
        /// Collector for the pipe plan. Besides filling m_totalData, it writes a JSON snapshot
        /// beside the .bdb with ".bdb" replaced by ".txt"; for example, ...\管线\管线平面.bdb becomes
        /// ...\管线\管线平面.txt. The snapshot is taken before InitDataInfo adds SignatureContent and
        /// sCheckInfo, so it contains neither.
        /// </summary>
        public static void InitDataInfo_PipeH(string pathBdb)
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Pipe_H;
            cd.ProjectName = FormPipeCollectHorizon.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.sProjectName = FormPipeCollectHorizon.sProjectName;
            m_totalData.listPipes = new List<CPipeInfo>(FormPipeCollectHorizon.listMainPipesInfo.ToList());
            m_totalData.listPipeDesignInfo = new List<CPipeInfo>(FormPipeCollectHorizon.listDesignInfo.ToList());
            m_totalData.listPipesInfo_Merge = new List<CPipeInfo>(FormPipeCollectHorizon.listMainPipesInfo_Merge.ToList());
            // listPlotWindow is assigned by reference, not copied. SetDwgToPdf later writes
            // SignatureContent into the same CPlotWindow objects the form holds.
            m_totalData.listPlotWindow = FormPipeCollectHorizon.m_listPlotWindow;
            string strTotalData = JsonClass.ModelToString<TotalData>(m_totalData);
            // String.Replace changes every ".bdb" in the path, not only the extension.
            pathBdb = pathBdb.Replace(".bdb", ".txt");
            WriteToTmpFile(pathBdb, strTotalData);
        }

        /// <summary>
        /// Collector for the pipe profile. Like the plan collector, it also writes a .txt snapshot
        /// next to the .bdb path, without signature or check info.
        /// </summary>
        public static void InitDataInfo_PipeV(string pathBdb)
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Pipe_V;
            cd.ProjectName = FormPipeCollectVertical.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.sProjectName = FormPipeCollectVertical.sProjectName;
            m_totalData.listPipeVerticle_Zhuanghao = new List<CSoilInfo>(FormPipeCollectVertical.listZhuanghaoInfo.ToList());
            m_totalData.listPipeVerticle_Inter = new List<CSoilInfo>(FormPipeCollectVertical.listInterDepth.ToList());
            m_totalData.listPipeVerticle_Merge = new List<CCoutInfo>(FormPipeCollectVertical.listDumy.ToList());

            string strTotalData = JsonClass.ModelToString<TotalData>(m_totalData);
            pathBdb = pathBdb.Replace(".bdb", ".txt");
            WriteToTmpFile(pathBdb, strTotalData);
        }
        /// <summary>
        /// Collector for the gallery plan; it writes a .txt snapshot of m_totalData next to
        /// pathBdb.
        /// </summary>
        public static void InitDataInfo_GalleryPlan(string pathBdb)
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Gallery_Plan;
            cd.ProjectName = FormCollectGalleryPlan.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);
            m_totalData.Init();
            m_totalData.sProjectName = FormCollectGalleryPlan.sProjectName;
            m_totalData.listGalPlanInfo = new List<CCoutInfo>(FormCollectGalleryPlan.listGalPlanInfo.ToList());

            string strTotalData = JsonClass.ModelToString<TotalData>(m_totalData);
            pathBdb = pathBdb.Replace(".bdb", ".txt");
            WriteToTmpFile(pathBdb, strTotalData);
        }
        /// <summary>
        /// Collector for the gallery cross section. Only listSectionInfo is filled before the .txt
        /// snapshot is written.
        /// </summary>
        public static void InitDataInfo_GalleryH(string pathBdb)
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Gallery_H;
            cd.ProjectName = FormGalleryCollectHorizon.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.sProjectName = FormGalleryCollectHorizon.sProjectName;
            m_totalData.listSectionInfo = new List<CSectionInfo>(FormGalleryCollectHorizon.listSectionInfo.ToList());
            string strTotalData = JsonClass.ModelToString<TotalData>(m_totalData);
            pathBdb = pathBdb.Replace(".bdb", ".txt");
            WriteToTmpFile(pathBdb, strTotalData);
        }
        /// <summary>
        /// Collector for the gallery profile: three lists from FormGalleryCollectVertical, then the
        /// .txt snapshot.
        /// </summary>
        public static void InitDataInfo_GalleryV(string pathBdb)
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Gallery_V;
            cd.ProjectName = FormGalleryCollectVertical.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.sProjectName = FormGalleryCollectVertical.sProjectName;
            m_totalData.listGarVerticle_Zhuanghao = new List<CSoilInfo>(FormGalleryCollectVertical.listZhuanghaoInfo.ToList());
            m_totalData.listGarVerticle_Inter = new List<CSoilInfo>(FormGalleryCollectVertical.listInterDepth.ToList());
            m_totalData.listGarVerticle_Merge = new List<CCoutInfo>(FormGalleryCollectVertical.listCoutInfo.ToList());
            string strTotalData = JsonClass.ModelToString<TotalData>(m_totalData);
            pathBdb = pathBdb.Replace(".bdb", ".txt");
            WriteToTmpFile(pathBdb, strTotalData);
        }

        /// <summary>
        /// River plan collector: three grid lists. It does not assign sProjectName and writes no
        /// .txt snapshot.
        /// </summary>
        public static void InitDataInfo_RiverPlan()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_River_Plan;
            cd.ProjectName = FormRiverNew.sProjectName;

            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();

            m_totalData.listRiver_grid1 = new List<MeldaVel.CRoadInfo>(FormRiverNew.listRiver_grid1.ToList());
            m_totalData.listRiver_grid2 = new List<MeldaVel.CRoadInfo>(FormRiverNew.listRiver_grid2.ToList());
            m_totalData.listRiver_grid3 = new List<MeldaVel.CRiverDistInfo>(FormRiverNew.listRiver_grid3.ToList());

        }

        /// <summary>
        /// Bridge plan collector: only the base and memo lists. It does not assign sProjectName.
        /// </summary>
        public static void InitDataInfo_Briage()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Bridge_H;
            cd.ProjectName = FormCollectBriagePlan.sProjectName;

            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();

            m_totalData.listBriageBaseInfo = new List<CCoutInfo>(FormCollectBriagePlan.listBriageBaseInfo.ToList());
            m_totalData.listBriageMemoInfo = new List<CCoutInfo>(FormCollectBriagePlan.listBriageMemoInfo.ToList());
        }

        /// <summary>
        /// Railway plan collector. CreateCheckInfo gives this type the plain "CheckInfo-" prefix.
        /// </summary>
        public static void InitDataInfo_RailSubAll()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Railway_H;
            cd.ProjectName = FormCollectRailSubAll.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.sProjectName = FormCollectRailSubAll.sProjectName;
            m_totalData.listRailSubAll_MainInfo = new List<CCoutInfo>(FormCollectRailSubAll.listMainStationInfo.ToList());
            m_totalData.listRailSubAll_ControlPointInfo = new List<CCoutInfo>(FormCollectRailSubAll.listStationControlPointInfo.ToList());
        }

        /// <summary>
        /// Railway profile collector, shaped like the plan collector but with the
        /// FormCollectRailSubV lists.
        /// </summary>
        public static void InitDataInfo_RailSubV()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Railway_V;
            cd.ProjectName = FormCollectRailSubV.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.sProjectName = FormCollectRailSubV.sProjectName;
            m_totalData.listRailSubV_MainInfo = new List<CCoutInfo>(FormCollectRailSubV.listMainStationInfo.ToList());
            m_totalData.listRailSubV_ControlPointInfo = new List<CCoutInfo>(FormCollectRailSubV.listStationControlPointInfo.ToList());
        }



        /// <summary>
        /// City road collector: three road lists from FormCollectRoadPlan. It does not assign
        /// sProjectName.
        /// </summary>
        public static void InitDataInfo_RoadH()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Road_H;
            cd.ProjectName = FormCollectRoadPlan.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);
            m_totalData.Init();

            m_totalData.listRoadBaseInfo = new List<CRoadInfo>(FormCollectRoadPlan.listRoadInfo.ToList());
            m_totalData.listRoadAttatchInfo = new List<CRoadInfo>(FormCollectRoadPlan.listRoadAttatchInfo.ToList());
            m_totalData.listRoadArchiInfo = new List<CRoadInfo>(FormCollectRoadPlan.listRoadArchiInfo.ToList());

        }

        /// <summary>
        /// Highway collector. listPlotWindow is taken by reference from the form. When it is
        /// non-empty, SetDwgToPdf plots each window to its own PDF instead of one tmp.pdf.
        /// </summary>
        public static void InitDataInfo_RoadV()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Road_V;
            cd.ProjectName = FormCollectHighway.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();

            m_totalData.listHighRoadBaseInfo = new List<CRoadInfo>(FormCollectHighway.listHighRoadBaseInfo.ToList());
            m_totalData.listHighRoadAttatchInfo = new List<CRoadInfo>(FormCollectHighway.listHighRoadAttatchInfo.ToList());
            m_totalData.listHighRoadArchiInfo = new List<CRoadInfo>(FormCollectHighway.listHighRoadArchiInfo.ToList());

            m_totalData.listPlotWindow = FormCollectHighway.m_listPlotWindow;

        }

        /// <summary>
        /// Underground main-station collector: main, point and design lists. It does not assign
        /// sProjectName.
        /// </summary>
        public static void InitDataInfo_MainStation()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Railway_MainStation;

            cd.ProjectName = FormUnderStationMain.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.listUnderStationMain_MainInfo = new List<CCoutInfo>(FormUnderStationMain.listUnderStationMain_MainInfo.ToList());
            m_totalData.listUnderStationMain_PointInfo = new List<CPointInfo>(FormUnderStationMain.listUnderStationMain_PointInfo.ToList());
            m_totalData.listUnderStationMain_DesignInfo = new List<CCoutInfo>(FormUnderStationMain.listUnderStationMain_DesignInfo.ToList());
        }

        /// <summary>
        /// Station-attachment collector: four lists, including building and point info.
        /// </summary>
        public static void InitDataInfo_MainStationAttatch()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_RailwayAttatch;
            cd.ProjectName = FormUnderStationAttatch.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();

            m_totalData.listUnderStationAttatch_MainInfo = new List<CCoutInfo>(FormUnderStationAttatch.listUnderStationAttatch_MainInfo.ToList());
            m_totalData.listUnderStationAttatch_BuildingInfo = new List<CRoadInfo>(FormUnderStationAttatch.listUnderStationAttatch_BuildingInfo.ToList());
            m_totalData.listUnderStationAttatch_PointInfo = new List<CPointInfo>(FormUnderStationAttatch.listUnderStationAttatch_PointInfo.ToList());
            m_totalData.listUnderStationAttatch_DesignInfo = new List<CCoutInfo>(FormUnderStationAttatch.listUnderStationAttatch_DesignInfo.ToList());
        }

        /// <summary>
        /// Ground-station collector, with the same three-list layout as the main station.
        /// </summary>
        public static void InitDataInfo_GroundStation()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_RailwayGroundStation;

            cd.ProjectName = FormGroundStation.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.listGroundStation_MainInfo = new List<CCoutInfo>(FormGroundStation.listGroundStation_MainInfo.ToList());
            m_totalData.listGroundStation_PointInfo = new List<CPointInfo>(FormGroundStation.listGroundStation_PointInfo.ToList());
            m_totalData.listGroundStation_DesignInfo = new List<CCoutInfo>(FormGroundStation.listGroundStation_DesignInfo.ToList());
        }

        /// <summary>
        /// Section-attachment collector: main, building, point and design lists.
        /// </summary>
        public static void InitDataInfo_RangeAttatch()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_RailwayRangeAttatch;
            cd.ProjectName = FormRangeAttatch.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();

            m_totalData.listRangeAttatch_MainInfo = new List<CCoutInfo>(FormRangeAttatch.listRangeAttatch_MainInfo.ToList());
            m_totalData.listRangeAttatch_BuildingInfo = new List<CRoadInfo>(FormRangeAttatch.listRangeAttatch_BuildingInfo.ToList());
            m_totalData.listRangeAttatch_PointInfo = new List<CPointInfo>(FormRangeAttatch.listRangeAttatch_PointInfo.ToList());
            m_totalData.listRangeAttatch_DesignInfo = new List<CCoutInfo>(FormRangeAttatch.listRangeAttatch_DesignInfo.ToList());
        }


        /// <summary>
        /// Underground-section collector: main, outside-point and control-point lists.
        /// </summary>
        public static void InitDataInfo_UnderRange()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Railway_UnderRange;
            cd.ProjectName = FormUnderRange.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();

            m_totalData.listUnderRange_MainInfo = new List<CRoadInfo>(FormUnderRange.listUnderRange_MainInfo.ToList());
            m_totalData.listUnderRange_OutsidePointInfo = new List<CPointInfo>(FormUnderRange.listUnderRange_OutsidePointInfo.ToList());
            m_totalData.listUnderRange_ControlPointInfo = new List<CCoutInfo>(FormUnderRange.listUnderRange_ControlPointInfo.ToList());
        }

        /// <summary>
        /// Elevated-section collector; it mirrors the underground-section collector with the
        /// FormGaojiaRange lists.
        /// </summary>
        public static void InitDataInfo_HignLevel()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Railway_HighLevelRange;
            cd.ProjectName = FormGaojiaRange.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();

            m_totalData.listGaojia_MainInfo = new List<CRoadInfo>(FormGaojiaRange.listGaojia_MainInfo.ToList());
            m_totalData.listGaojia_OutsidePointInfo = new List<CPointInfo>(FormGaojiaRange.listGaojia_OutsidePointInfo.ToList());
            m_totalData.listGaojia_ControlPointInfo = new List<CCoutInfo>(FormGaojiaRange.listGaojia_ControlPointInfo.ToList());
        }

        /// <summary>
        /// Roadbed plan collector. It sets sProjectName, which CreateCheckInfo uses to name the .sn
        /// file shared by both roadbed types.
        /// </summary>
        public static void InitDataInfo_RoadRange()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Railway_RoadRangeH;
            cd.ProjectName = FormRoadBase.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.sProjectName = FormRoadBase.sProjectName;
            m_totalData.listRoadBase_MainInfo = new List<CNamesInfo>(FormRoadBase.listRoadBase_MainInfo.ToList());
            m_totalData.listRoadBase_ControlPointInfo = new List<CPointInfo>(FormRoadBase.listRoadBase_ControlPointInfo.ToList());
        }

        /// <summary>
        /// Roadbed profile collector. It shares the roadbed folder, and so the .sn file, with the
        /// plan collector.
        /// </summary>
        public static void InitDataInfo_RoadRangeV()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Railway_RoadRangeV;
            cd.ProjectName = FormRoadBaseV.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.sProjectName = FormRoadBaseV.sProjectName;
            m_totalData.listRoadBaseV_MainInfo = new List<CNamesInfo>(FormRoadBaseV.listRoadBaseV_MainInfo.ToList());
            m_totalData.listRoadBaseV_DealInfo = new List<CNamesInfo>(FormRoadBaseV.listRoadBaseV_DealInfo.ToList());
        }


        /// <summary>
        /// Vehicle-base collector; InitDataInfo routes e_Railway_CarBase here.
        /// </summary>
        public static void InitDataInfo_MainStationCar()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Railway_CarBase;

            cd.ProjectName = FormCollectRailCar.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.listRailCar_MainInfo = new List<CCoutInfo>(FormCollectRailCar.listRailCar_MainInfo.ToList());
            m_totalData.listRailCar_HouseInfo = new List<CRoadInfo>(FormCollectRailCar.listRailCar_HouseInfo.ToList());
            m_totalData.listRailCar_RedPointInfo = new List<CPointInfo>(FormCollectRailCar.listRailCar_RedPointInfo.ToList());
            m_totalData.listRailCar_DesignInfo = new List<CCoutInfo>(FormCollectRailCar.listRailCar_DesignInfo.ToList());
        }
        /// <summary>
        /// Collector for e_BigwayZhanfang: four lists from FormZhanfang.
        /// </summary>
        public static void InitDataInfo_Zhanfang()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_BigwayZhanfang;

            cd.ProjectName = FormZhanfang.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.listZhanfang_MainInfo = new List<CNamesInfo>(FormZhanfang.listZhanfang_MainInfo.ToList());
            m_totalData.listZhanfang_BuildingInfo = new List<CNamesInfo>(FormZhanfang.listZhanfang_BuildingInfo.ToList());
            m_totalData.listZhanfang_PointInfo = new List<CPointInfo>(FormZhanfang.listZhanfang_PointInfo.ToList());
            m_totalData.listZhanfang_DesignInfo = new List<CCoutInfo>(FormZhanfang.listZhanfang_DesignInfo.ToList());
        }

        /// <summary>
        /// Collector for e_BigwayShengchan: five lists, two of them point lists.
        /// </summary>
        public static void InitDataInfo_Shengchan()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_BigwayShengchan;

            cd.ProjectName = FormShengchan.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.listShengchan_MainInfo = new List<CNamesInfo>(FormShengchan.listShengchan_MainInfo.ToList());
            m_totalData.listShengchan_BuildingInfo = new List<CNamesInfo>(FormShengchan.listShengchan_BuildingInfo.ToList());
            m_totalData.listShengchan_StructInfo = new List<CNamesInfo>(FormShengchan.listShengchan_StructInfo.ToList());
            m_totalData.listShengchan_PointInfo = new List<CPointInfo>(FormShengchan.listShengchan_PointInfo.ToList());
            m_totalData.listShengchan_RedLineInfo = new List<CPointInfo>(FormShengchan.listShengchan_RedLineInfo.ToList());
        }
        /// <summary>
        /// Collector for e_BigwayChangzhan. InitDataInfo also uses it for e_BigwayQujian, so that
        /// type carries the e_BigwayChangzhan header.
        /// </summary>
        public static void InitDataInfo_Changzhan()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_BigwayChangzhan;

            cd.ProjectName = FormChangduan.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.listChangzhan_MainInfo = new List<CNamesInfo>(FormChangduan.listChangzhan_MainInfo.ToList());
            m_totalData.listChangzhan_BuildingInfo = new List<CNamesInfo>(FormChangduan.listChangzhan_BuildingInfo.ToList());
            m_totalData.listChangzhan_StructInfo = new List<CNamesInfo>(FormChangduan.listChangzhan_StructInfo.ToList());
            m_totalData.listChangzhan_PointInfo = new List<CPointInfo>(FormChangduan.listChangzhan_PointInfo.ToList());
            m_totalData.listChangzhan_DesignInfo = new List<CCoutInfo>(FormChangduan.listChangzhan_DesignInfo.ToList());
        }

        public static void InitDataInfo_BaseStation()
        {

            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_Railway_CarBase;

            cd.ProjectName = FormUnderStationMain.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
        }

        /// <summary>
        /// Collector for e_RailwayManyStation: technology and boundary lists from FormStation1.
        /// </summary>
        public static void InitDataInfo_ManyStation()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_RailwayManyStation;
            cd.ProjectName = FormStation1.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.listManyStationTechnologylInfo = new List<CNamesInfo>(FormStation1.listTechnologylInfo.ToList());
            m_totalData.listManyStationBoundaryInfo = new List<CPointInfo>(FormStation1.listBoundaryInfo.ToList());
        }

        /// <summary>
        /// Collector for e_RailwayManyRange: struct, technology and boundary lists.
        /// </summary>
        public static void InitDataInfo_ManyRange()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_RailwayManyRange;
            cd.ProjectName = FormManyRange.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();

            m_totalData.listManyRangeStructInfo = new List<CNamesInfo>(FormManyRange.listManyRangeStructInfo.ToList());
            m_totalData.listManyRangeTechnologylInfo = new List<CNamesInfo>(FormManyRange.listManyRangeTechnologylInfo.ToList());
            m_totalData.listManyRangeBoundaryInfo = new List<CPointInfo>(FormManyRange.listManyRangeBoundaryInfo.ToList());
        }

        /// <summary>
        /// Collector for e_RailwayManyCar: technology, car-house and boundary lists from
        /// FormManyCar.
        /// </summary>
        public static void InitDataInfo_ManyCar()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_RailwayManyCar;
            cd.ProjectName = FormManyCar.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.listManyCarTechnologylInfo = new List<CNamesInfo>(FormManyCar.listTechnologylInfo.ToList());
            m_totalData.listManyCarHouseInfo = new List<CNamesInfo>(FormManyCar.listCarHouseInfo.ToList());
            m_totalData.listManyCarBoundaryInfo = new List<CPointInfo>(FormManyCar.listBoundaryInfo.ToList());
        }

        /// <summary>
        /// Collector for e_RailwayManyAttatch: technology and boundary lists from FormManyAttatch.
        /// </summary>
        public static void InitDataInfo_ManyAttatch()
        {
            CProjectInfo cd = new CProjectInfo();
            cd.BdbType = BdbProfessionType.e_RailwayManyAttatch;
            cd.ProjectName = FormManyAttatch.sProjectName;
            m_mergeStr1 = JsonClass.ModelToString<CProjectInfo>(cd);

            m_totalData.Init();
            m_totalData.listManyAttatchTechnologylInfo = new List<CNamesInfo>(FormManyAttatch.listTechnologylInfo.ToList());
            m_totalData.listManyAttatchBoundaryInfo = new List<CPointInfo>(FormManyAttatch.listBoundaryInfo.ToList());
        }

        /// <summary>
        /// 创建校验信息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="pathBdb"></param>
        public static void CreateCheckInfo(BdbProfessionType type, string pathBdb)
        {
            // Builds m_totalData.sCheckInfo from a family prefix (PIPE, GALLERY, ROADRANGE, ROADV
            // or none) and a new GUID. Only the pipe, gallery and roadbed types continue to the
            // .sn step. e_Road_V and every other type return right after the value is set.
            Guid guid = new Guid();
            guid = System.Guid.NewGuid();
            if (type == BdbProfessionType.e_Pipe_H || type == BdbProfessionType.e_Pipe_V)
            {

                m_totalData.sCheckInfo = "CheckInfo-PIPE" + guid.ToString();
            }
            else
              if (type == BdbProfessionType.e_Gallery_Plan || type == BdbProfessionType.e_Gallery_H || type == BdbProfessionType.e_Gallery_V)
            {

                m_totalData.sCheckInfo = "CheckInfo-GALLERY" + guid.ToString();
            }

            else
              if (type == BdbProfessionType.e_Railway_RoadRangeH || type == BdbProfessionType.e_Railway_RoadRangeV)
            {

                m_totalData.sCheckInfo = "CheckInfo-ROADRANGE" + guid.ToString();
            }
            else if (type == BdbProfessionType.e_Road_V)
            {
                 m_totalData.sCheckInfo = "CheckInfo-ROADV" + guid.ToString();

                 return;
             } 
           else
            {
                
                m_totalData.sCheckInfo = "CheckInfo-" + guid.ToString();

                return;
            }
        


            //加密输出文件
            string strData = GenerateBDB.Encrypt(m_totalData.sCheckInfo);
            // The .sn file sits in the type folder and is named after the project, for example
            // ...\ExportForBdb\管线\ProjA.sn. Pipe plan and profile share the 管线 folder, all gallery
            // types share 管廊, and both roadbed types share one folder. So whichever export of a
            // project runs first fixes the check info for the others.
            string pathNS = Path.Combine(Path.GetDirectoryName(pathBdb), m_totalData.sProjectName + ".sn");
            // When the file exists, its decrypted content replaces the freshly generated value. If
            // FileToByte returns null, the new value is kept and nothing is written.
            if (File.Exists(pathNS))
            {
                byte[] cmdData = GenerateBDB.FileToByte(pathNS);
                if (cmdData == null) return;
                string str = System.Text.Encoding.UTF8.GetString(cmdData);
                string str1 = GenerateBDB.Decrypt(str);
                m_totalData.sCheckInfo = str1;
            }

            else
                WriteToTmpFile(pathNS, strData);
        }
        /// <summary>
        /// Rebuilds m_totalData for one export in this order: a fresh TotalData, the type's
        /// collector, the layout signature, the check info, and finally the JSON in
        /// m_strAllTotalData. Types with no branch, such as e_Bridge_V, e_River_H, e_River_V or
        /// e_Invalid, get a TotalData on which Init was never called. CreateCheckInfo has to follow
        /// the collector because it reads sProjectName.
        /// </summary>
        public static void InitDataInfo(BdbProfessionType type, string pathBdb)
        {
            // Because the object is replaced, anything still referring to the previous m_totalData
            // keeps the old data.
            m_totalData = new TotalData();
            if (type == BdbProfessionType.e_Pipe_H)
            {
                InitDataInfo_PipeH(pathBdb);
            }
            else if (type == BdbProfessionType.e_Pipe_V)
            {
                InitDataInfo_PipeV(pathBdb);
            }
            else if (type == BdbProfessionType.e_Factory_H)
            {
                InitDataInfo_Factory();
            }
            else if (type == BdbProfessionType.e_Gallery_Plan)
            {
                InitDataInfo_GalleryPlan(pathBdb);
            }
            else if (type == BdbProfessionType.e_Gallery_H)
            {
                InitDataInfo_GalleryH(pathBdb);
            }
            else if (type == BdbProfessionType.e_Gallery_V)
            {
                InitDataInfo_GalleryV(pathBdb);
            }
            else if (type == BdbProfessionType.e_River_Plan)
            {
                InitDataInfo_RiverPlan();
            }
            else if (type == BdbProfessionType.e_Bridge_H)
            {
                InitDataInfo_Briage();
            }
            else if (type == BdbProfessionType.e_Railway_H)
            {
                InitDataInfo_RailSubAll();
            }
            else if (type == BdbProfessionType.e_Railway_V)
            {
                InitDataInfo_RailSubV();
            }
            else if (type == BdbProfessionType.e_Road_H)
            {
                InitDataInfo_RoadH();
            }
            else if (type == BdbProfessionType.e_Road_V)
            {
                InitDataInfo_RoadV();
            }
            else if (type == BdbProfessionType.e_Railway_MainStation)
            {
                InitDataInfo_MainStation();
            }
            else if (type == BdbProfessionType.e_RailwayAttatch)
            {
                InitDataInfo_MainStationAttatch();
            }
            else if (type == BdbProfessionType.e_RailwayGroundStation)
            {
                InitDataInfo_GroundStation();
            }
            else if (type == BdbProfessionType.e_RailwayRangeAttatch)
            {
                InitDataInfo_RangeAttatch();
            }
            else if (type == BdbProfessionType.e_Railway_UnderRange)
            {
                InitDataInfo_UnderRange();
            }
            else if (type == BdbProfessionType.e_Railway_HighLevelRange)
            {
                InitDataInfo_HignLevel();
            }
            else if (type == BdbProfessionType.e_Railway_RoadRangeH)
            {
                InitDataInfo_RoadRange();
            }
            else if (type == BdbProfessionType.e_Railway_RoadRangeV)
            {
                InitDataInfo_RoadRangeV();
            }
            else if (type == BdbProfessionType.e_Railway_CarBase)
            {
                InitDataInfo_MainStationCar();
            }
            else if (type == BdbProfessionType.e_BigwayZhanfang)
            {
                InitDataInfo_Zhanfang();
            }
            else if (type == BdbProfessionType.e_BigwayShengchan)
            {
                InitDataInfo_Shengchan();
            }
            else if (type == BdbProfessionType.e_BigwayChangzhan)
            {
                InitDataInfo_Changzhan();

            }
            else if (type == BdbProfessionType.e_BigwayQujian)
            {
                // This type has no collector of its own; the e_BigwayChangzhan collector fills
                // both the data and the header.
                InitDataInfo_Changzhan();

            }
            else if (type == BdbProfessionType.e_RailwayManyStation)
            {
                InitDataInfo_ManyStation();

            }
            else if (type == BdbProfessionType.e_RailwayManyRange)
            {
                InitDataInfo_ManyRange();

            }
            else if (type == BdbProfessionType.e_RailwayManyCar)
            {
                InitDataInfo_ManyCar();

            }
            else if (type == BdbProfessionType.e_RailwayManyAttatch)
            {
                InitDataInfo_ManyAttatch();

            }

            // The lock is needed for GetSignatureModel's write-open of the layout. The signature
            // is stored on m_totalData before serialization.
            var docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                m_totalData.SignatureContent = GetSignatureModel(acTrans);
                acTrans.Commit();
            }
            docLock.Dispose();

            // Runs after the collector so that the .sn lookup sees the sProjectName the collector
            // set.
            CreateCheckInfo(type, pathBdb);

            // Serialized here once. exportbdbByTypeDeal serializes again after plotting, but only
            // for e_Pipe_H.
            m_strAllTotalData = JsonClass.ModelToString<TotalData>(m_totalData);
           


        }
        #endregion
        public void PrintCADToJPG()
        {

        }

        /// <summary>
        /// JSON CProjectInfo header written by the most recent collector. exportbdbByTypeDeal
        /// passes it as the second string to SetBdbFile.
        /// </summary>
        static string m_mergeStr1 = "";
        /// <summary>
        /// JSON of m_totalData as it stood at the end of InitDataInfo, or after plotting for
        /// e_Pipe_H.
        /// </summary>
        static string m_strAllTotalData = "";
        /// <summary>
        /// Maps each type to its subfolder under ExportForBdb. Types that share a value (pipe plan
        /// and profile, all gallery types, bridge, river, railway plan and profile, roadbed plan
        /// and profile) write into one folder, which is how the Merge methods and the .sn reuse
        /// find sibling files. Both dictionaries are keyed by the same types; any other type, such
        /// as e_Invalid, throws KeyNotFoundException on lookup.
        /// </summary>
        static readonly Dictionary<BdbProfessionType, string> m_dicType2Folder = new Dictionary<BdbProfessionType, string>()
        {
            { BdbProfessionType.e_Pipe_H,"管线" },
            { BdbProfessionType.e_Pipe_V,"管线"},
            { BdbProfessionType.e_Factory_H,"场站" },
            { BdbProfessionType.e_Gallery_Plan,"管廊" },
            { BdbProfessionType.e_Gallery_H,"管廊" },
            { BdbProfessionType.e_Gallery_V,"管廊" },
            { BdbProfessionType.e_Road_H,"道路e_Road_H" },
            { BdbProfessionType.e_Road_V,"道路e_Road_V" },
            { BdbProfessionType.e_Bridge_H,"桥梁" },
            { BdbProfessionType.e_Bridge_V,"桥梁" },
            { BdbProfessionType.e_River_Plan,"河道" },
            { BdbProfessionType.e_River_H,"河道" },
            { BdbProfessionType.e_River_V,"河道" },
            { BdbProfessionType.e_Railway_MainStation,"轨交e_Railway_MainStation" },
            { BdbProfessionType.e_RailwayAttatch,"轨交e_RailwayAttatch" },
            { BdbProfessionType.e_RailwayGroundStation,"轨交e_RailwayGroundStation" },
            { BdbProfessionType.e_RailwayRangeAttatch,"轨交e_RailwayRangeAttatch" },
            { BdbProfessionType.e_RailwayManyStation,"多规e_RailwayManyStation" },
            { BdbProfessionType.e_RailwayManyRange,"多规e_RailwayManyRange" },
            { BdbProfessionType.e_RailwayManyCar,"多规e_RailwayManyCar" },
            { BdbProfessionType.e_RailwayManyAttatch,"多规e_RailwayManyAttatch" },
            { BdbProfessionType.e_Railway_UnderRange,"轨交e_Railway_UnderRange" },
            { BdbProfessionType.e_Railway_HighLevelRange,"轨交e_Railway_HighLevelRange" },
            { BdbProfessionType.e_Railway_RoadRangeH,"轨交e_Railway_RoadRange" },
            { BdbProfessionType.e_Railway_RoadRangeV,"轨交e_Railway_RoadRange" },
            { BdbProfessionType.e_Railway_CarBase,"轨交e_Railway_CarBase" },
            { BdbProfessionType.e_Railway_H,"轨交" },
            { BdbProfessionType.e_Railway_V,"轨交" },
            { BdbProfessionType.e_BigwayZhanfang,"大铁e_BigwayZhanfang" },
            { BdbProfessionType.e_BigwayShengchan,"大铁e_BigwayShengchan" },
            { BdbProfessionType.e_BigwayChangzhan,"大铁e_BigwayChangzhan" },
            { BdbProfessionType.e_BigwayQujian,"大铁e_BigwayQujian" }

        };

        /// <summary>
        /// Maps each type to its default .bdb file name inside that folder, used when no explicit
        /// file name is given.
        /// </summary>
        static readonly Dictionary<BdbProfessionType, string> m_dicType2Name = new Dictionary<BdbProfessionType, string>()
        {
            { BdbProfessionType.e_Pipe_H,"管线平面.bdb" },
            { BdbProfessionType.e_Pipe_V,"管线纵断.bdb"},
            { BdbProfessionType.e_Factory_H,"场站.bdb" },
            { BdbProfessionType.e_Gallery_Plan,"管廊平面.bdb" },
            { BdbProfessionType.e_Gallery_H,"管廊横断面.bdb" },
            { BdbProfessionType.e_Gallery_V,"管廊纵断.bdb" },
            { BdbProfessionType.e_Road_H,"城市道路.bdb" },
            { BdbProfessionType.e_Road_V,"公路工程.bdb" },
            { BdbProfessionType.e_Bridge_H,"桥梁平面.bdb" },
            { BdbProfessionType.e_Bridge_V,"桥梁纵断.bdb" },
            { BdbProfessionType.e_River_Plan,"河道平面.bdb" },
            { BdbProfessionType.e_River_H,"河道横断面.bdb" },
            { BdbProfessionType.e_River_V,"河道纵断面.bdb" },
            { BdbProfessionType.e_RailwayManyStation,"多规车站主体.bdb" },
            { BdbProfessionType.e_RailwayManyRange,"多规轨交区间.bdb" },
            { BdbProfessionType.e_RailwayManyCar,"多规车辆基地.bdb" },
            { BdbProfessionType.e_RailwayManyAttatch,"多规其他附属.bdb" },
            { BdbProfessionType.e_Railway_MainStation,"轨交车站主体.bdb" },
            { BdbProfessionType.e_RailwayAttatch,"轨交车站附属.bdb" },
            { BdbProfessionType.e_RailwayGroundStation,"轨交地面车站.bdb" },
            { BdbProfessionType.e_RailwayRangeAttatch,"轨交区间附属.bdb" },
            { BdbProfessionType.e_BigwayZhanfang,"大铁站房.bdb" },
            { BdbProfessionType.e_BigwayShengchan,"大铁生产生活用房.bdb" },
            { BdbProfessionType.e_BigwayChangzhan,"大铁场站.bdb" },
            { BdbProfessionType.e_BigwayQujian,"大铁区间.bdb" },
            { BdbProfessionType.e_Railway_UnderRange,"轨交地下区间.bdb" },
            { BdbProfessionType.e_Railway_HighLevelRange,"轨交高架区间.bdb" },
            { BdbProfessionType.e_Railway_RoadRangeH,"路基区间平面图.bdb" },
            { BdbProfessionType.e_Railway_RoadRangeV,"路基区间纵断面图.bdb" },
            { BdbProfessionType.e_Railway_CarBase,"轨交车辆基地.bdb" },
            { BdbProfessionType.e_Railway_H,"轨交平面.bdb" },
            { BdbProfessionType.e_Railway_V,"轨交纵断.bdb" }

        };


        /// <summary>
        /// TotalData of the current export, shared by the collectors, CreateCheckInfo, SetDwgToPdf
        /// and exportbdbByTypeDeal. InitDataInfo replaces it at the start of each export.
        /// </summary>
        public static TotalData m_totalData = new TotalData();
        /// <summary>
        /// Returns an empty string when the current layout's plotter is exactly "DWG To PDF.pc3"
        /// and its plot type is Window; otherwise it returns an alert text for the caller to show.
        /// If reading the layout throws, the error is shown here and the empty string is returned,
        /// so callers go on with the export.
        /// </summary>
        public static string SetIsOk()
        {
            string strAlert= string.Empty;
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {

                    LayoutManager layoutManager = LayoutManager.Current;
                    // The layout is opened for read only; committing the transaction afterwards
                    // changes nothing.
                    Layout layout = trans.GetObject(layoutManager.GetLayoutId(layoutManager.CurrentLayout), OpenMode.ForRead) as Layout;

                    // Both conditions must hold. The plotter name is compared exactly, and a
                    // layout set to Extents, Display or Limits fails the check.
                    if (layout.PlotConfigurationName != "DWG To PDF.pc3" || layout.PlotType != PlotType.Window)
                    {
                        strAlert = "请设置正确的打印机/绘图仪名称和打印范围！";
                    }
                    else
                    {
                            strAlert = string.Empty;
                    }
                }
                catch (System.Exception e)
                {
                    string msg="打印机/绘图仪设置错误：";
                    System.Windows.Forms.MessageBox.Show(msg + e.Message);
                }
                trans.Commit();
            }
            return strAlert;        
        }
        /// <summary>
        /// Configures the active layout through the COM document for a window plot from minPt to
        /// maxPt on the DWG To PDF plotter: scaled to fit, unrotated, in millimetres. It picks the
        /// paper from the window size divided by scale.
        /// </summary>
        public static void SetPlotInfo(Point3d minPt, Point3d maxPt,Scale3d scale)
        {
            Point3d rightDown = new Point3d(minPt.X, minPt.Y, 0);
            Point3d leftUp = new Point3d(maxPt.X, maxPt.Y, 0);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The ActiveX document exposes ActiveLayout and Plot, which the rest of this method
            // drives.
            AutoCAD.AcadDocument acadDoc = (AutoCAD.AcadDocument)Autodesk.AutoCAD.ApplicationServices.DocumentExtension.GetAcadDocument(doc);

            object pcs1, pcs2;
            acadDoc.ActiveLayout.GetWindowToPlot(out pcs1, out pcs2);

            // Setting BACKGROUNDPLOT to 0 makes the later plot run in the foreground.
            acadDoc.SetVariable("BACKGROUNDPLOT", 0);
            acadDoc.ActiveLayout.ConfigName = "DWG To PDF.pc3";//设置打印机

            //传入位置设置值
            dynamic tarObj = acadDoc.GetVariable("TARGET");//获得当前视口中心点

            Point3d pt = new Point3d(tarObj[0], tarObj[1], tarObj[2]);


            // SetWindowToPlot takes two-element X/Y arrays, so the Z coordinates are dropped.
            double[] ptL = new double[2] { rightDown.X, rightDown.Y };

            double[] ptR = new double[2] { leftUp.X, leftUp.Y };


            ptL[0] = rightDown.X;
            ptL[1] = rightDown.Y;

            ptR[0] = leftUp.X;
            ptR[1] = leftUp.Y;
            //传入位置设置值
            acadDoc.ActiveLayout.SetWindowToPlot(ptL, ptR);
            acadDoc.ActiveLayout.PlotWithLineweights = true;
            acadDoc.ActiveLayout.PlotWithPlotStyles = true;
            acadDoc.ActiveLayout.UseStandardScale = true;
            // If setting CenterPlot fails, the error is reported in a message box and the
            // remaining settings are still applied.
            try
            {
                acadDoc.ActiveLayout.CenterPlot = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            acadDoc.ActiveLayout.PlotType = AutoCAD.AcPlotType.acWindow;
            acadDoc.ActiveLayout.StandardScale = AutoCAD.AcPlotScale.acScaleToFit;
            acadDoc.ActiveLayout.PlotRotation = AutoCAD.AcPlotRotation.ac0degrees;
            acadDoc.ActiveLayout.PaperUnits = AutoCAD.AcPlotPaperUnits.acMillimeters;

            // Paper size in drawing units per scale. For example, a window 8410 wide and 5940 high
            // with scale X and Y of 10 gives w = 841 and h = 594.
            double w = (leftUp.X - rightDown.X) / scale.X;
            double h = (leftUp.Y - rightDown.Y) / scale.Y;

            //ISO A1 (841.00 x 594.00 MM)
            string[] media = (string[])acadDoc.ActiveLayout.GetCanonicalMediaNames();

            // The first medium in list order that passes either test wins. Test one: the localized
            // name contains "ISO full bleed" and both w and h as two-decimal strings ("841.00",
            // "594.00"), with w appearing first. Test two: the name equals the A1 landscape string
            // when w > h, otherwise the A1 portrait string. If nothing matches, the medium already
            // set stays.
            foreach (string medium in media)
            {
                string localeMediaName = acadDoc.ActiveLayout.GetLocaleMediaName(medium);
                if(localeMediaName.Contains("ISO full bleed") && localeMediaName.Contains(w.ToString("f2")) && localeMediaName.Contains(h.ToString("f2")))
                {
                    if ( localeMediaName.IndexOf(w.ToString("f2"))<localeMediaName.IndexOf(h.ToString("f2")))
                    {
                        acadDoc.ActiveLayout.CanonicalMediaName = medium;
                        break;
                    }
                }
                if (w > h)
                {
                    // The comparison is exact equality with the localized name, including its unit
                    // word, so only media whose localized name reads exactly like this match.
                    if (localeMediaName == "ISO A1 (841.00 x 594.00 毫米)")
                    {
                        acadDoc.ActiveLayout.CanonicalMediaName = medium;
                        break;
                    }
                }
                else
                {
                    if (localeMediaName == "ISO A1 (594.00 x 841.00 毫米)")
                    {
                        acadDoc.ActiveLayout.CanonicalMediaName = medium;
                        break;
                    }
                }
            }
            // QuietErrorMode set to true keeps plot errors from opening dialogs during PlotToFile.
            acadDoc.Plot.QuietErrorMode = true;

        }
        /// <summary>
        /// Plots to filePath and returns the last PlotToFile result, or false if anything throws.
        /// Background plotting is switched off first so that PlotToFile runs in the foreground. For
        /// e_Pipe_H and e_Road_V with plot windows in m_totalData, each window is first plotted to
        /// sourceFolder\strPdfFileName. e_Road_V never plots filePath itself: it copies the first
        /// window's PDF there. With no plot windows, nothing is plotted for it and the result stays
        /// true.
        /// </summary>
        public static bool SetDwgToPdf(string filePath,BdbProfessionType type = BdbProfessionType.e_Invalid,string sourceFolder = "")
        {
            bool result = true;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            AutoCAD.AcadDocument acadDoc = (AutoCAD.AcadDocument)Autodesk.AutoCAD.ApplicationServices.DocumentExtension.GetAcadDocument(doc);
            try
            {
               
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("BACKGROUNDPLOT", 0);
                if (type == BdbProfessionType.e_Pipe_H || type == BdbProfessionType.e_Road_V)//道路纵断的要保存多张pdf
                {
                    // listPlotWindow comes from the pipe-plan or highway collector, so
                    // InitDataInfo must already have run for this export.
                    if (m_totalData.listPlotWindow.Count > 0)
                    {
                      
                        //do something that needs a lock
                        var docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();


                        Document doc1 = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        Database db = doc1.Database;
                       
                        string pdfName = "";

                        using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        {
                            // Each window is set as the layout's plot area, its signature is
                            // captured from that configuration, and then it is plotted with the
                            // current settings. pdfName keeps the first output path.
                            foreach (CPlotWindow item in m_totalData.listPlotWindow)
                            {
                                string pdfpath = sourceFolder + "\\" + item.strPdfFileName;
                                CommonDeal.setPlotWindowToPrint(item);
                                item.SignatureContent = GetSignatureModel(acTrans);
                                result = acadDoc.Plot.PlotToFile(pdfpath, Type.Missing);
                                if (pdfName.Length == 0)
                                    pdfName = pdfpath;
                            }
                            acTrans.Commit();
                            docLock.Dispose();

                        }

                        if (type == BdbProfessionType.e_Road_V)
                        { 
                            // File.Copy without overwrite throws if filePath already exists. The
                            // exception is caught below, and the method then returns false.
                            File.Copy(pdfName, filePath);
                            // With a single window, the plot area is reset to the CommonDeal
                            // corner points. With several windows, the last window stays set.
                            if (m_totalData.listPlotWindow.Count == 1)
                            {
                                CPlotWindow tmpPlotWindow = new CPlotWindow();
                                tmpPlotWindow.m_plotLeftDown = CommonDeal.m_pLeftDown.Trans2XYZPoint();
                                tmpPlotWindow.m_plotRightUp = CommonDeal.m_ptRightUp.Trans2XYZPoint();
                                CommonDeal.setPlotWindowToPrint(tmpPlotWindow);
                            }
                        }
                        else
                        {
                            // For e_Pipe_H, the plot area is always reset to the CommonDeal
                            // corners before the whole-area plot below.
                            CPlotWindow tmpPlotWindow = new CPlotWindow();

                            tmpPlotWindow.m_plotLeftDown = CommonDeal.m_pLeftDown.Trans2XYZPoint();
                            tmpPlotWindow.m_plotRightUp = CommonDeal.m_ptRightUp.Trans2XYZPoint();
                            CommonDeal.setPlotWindowToPrint(tmpPlotWindow);
                        }

                    }

                }
              
                // Every type except e_Road_V ends with one plot of the current plot area to
                // filePath, and its result overwrites result.
                if (!(type == BdbProfessionType.e_Road_V))
                {
                    result = acadDoc.Plot.PlotToFile(filePath, Type.Missing);

                }
            }
            
            catch (Exception e1)
            {
                // Any exception, including one from the COM calls, becomes false without a
                // message.
                result = false;
            }

            return result;


        }

        /// <summary>
        /// 获取数字笛卡尔坐标系
        /// </summary>
        /// <returns></returns>
        private static SignatureModel GetSignatureModel(Autodesk.AutoCAD.DatabaseServices.Transaction acTrans)
        {
            // Captures the current layout's plot configuration as strings, plus the raw
            // plot-window corners (max first, then min). The layout is opened for write, so
            // callers hold a document lock. Any exception yields null, which callers store as
            // SignatureContent without checking.
            try
            {
                SignatureModel signatureModel = new SignatureModel();

                LayoutManager layoutManager = LayoutManager.Current;
                Layout layout = acTrans.GetObject(layoutManager.GetLayoutId(layoutManager.CurrentLayout), OpenMode.ForWrite) as Layout;
                //范围坐标
                Extents2d area = layout.PlotWindowArea;
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                ViewTableRecord vtr = ed.GetCurrentView();
                Matrix3d trans = CommonDeal.DCS2WCS(vtr);
                //极限坐标
                List<WindowAreaPoint> windowAreaPoints = new List<WindowAreaPoint>(){
                                                          new WindowAreaPoint()
                                                                        {
                                                                            X = area.MaxPoint.X,
                                                                            Y = area.MaxPoint.Y
                                                                        },
                                                          new WindowAreaPoint()
                                                                       {
                                                                           X = area.MinPoint.X,
                                                                           Y = area.MinPoint.Y
                                                                       }
                };

                Point3d max = new Point3d(area.MaxPoint.X, area.MaxPoint.Y, 0);
                Point3d min = new Point3d(area.MinPoint.X, area.MinPoint.Y, 0);
                Point3d Origin = new Point3d(layout.PlotOrigin.X, layout.PlotOrigin.Y, 0);
                //切换布局坐标后原始点不变
                if (LayoutManager.Current.CurrentLayout.Contains("Model"))
                {
                    max = max.TransformBy(trans);
                    min = min.TransformBy(trans);

                }
                Point3d positonPlan = max.GetMidPoint3d(min);
                signatureModel.WindowArea = windowAreaPoints;

                Point2d origin = new Point2d(Origin.X, Origin.Y);

                signatureModel.PlotOrigin = origin.ToString();
                // Denominator divided by numerator of the custom scale; for example, 1 mm to 500
                // units gives 500. For millimetre paper it is then divided by 25.4: 500 / 25.4 =
                // 19.685, stored as "19.685".
                double dec = layout.CustomPrintScale.Denominator / layout.CustomPrintScale.Numerator;
                if (layout.PlotPaperUnits == PlotPaperUnit.Millimeters)
                {
                    dec /= 25.4;
                }
                signatureModel.CucstomPrintScale = dec.ToString("f3");
                signatureModel.PlotRotation = layout.PlotRotation.ToString();
                signatureModel.StdScale = layout.StdScale.ToString();
                signatureModel.StdScaleType = layout.StdScaleType.ToString();
                signatureModel.PlotPaperUnits = layout.PlotPaperUnits.ToString();
                signatureModel.PlotPapersize = layout.PlotPaperSize.ToString();
                signatureModel.PlotPaperMargins = layout.PlotPaperMargins.ToString();
                return signatureModel;
            }
            catch (System.Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Sets pathBdb to the first file in ExportForBdb\&lt;type folder&gt; whose name contains
        /// both strKey and ".txt", or leaves it empty. Directory.GetFiles gives no guaranteed
        /// order, so with several matches any one may be picked. A missing folder throws
        /// DirectoryNotFoundException.
        /// </summary>
        public static void GetTmpFileNameByType(BdbProfessionType type, string strKey, ref string pathBdb)
        {
            pathBdb = "";
           
            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);
            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";
            projectPathName += "ExportForBdb\\";
            string pathFolder = projectPathName + m_dicType2Folder[type];

            // Directory.GetFiles lists only the top level of the folder.
            string[] subFilePaths = Directory.GetFiles(pathFolder);
            foreach (string path in subFilePaths)
            {
                string strName = Path.GetFileName(path);
                // The do/while(false) lets break skip a file; the check after it ends the search
                // at the first match.
                do
                {
                    if (!strName.Contains(strKey)) break;
                    if (!strName.Contains(".txt"))break;

                     pathBdb = pathFolder + "\\" + strName;
                } while (false);


                if (pathBdb.Length>0) break;
              
            }
        }
        /// <summary>
        /// Sets the active layout's plot style table (monochrome.ctb by default) and delegates to
        /// exportbdbByTypeDeal. Only exceptions raised on this thread are caught and shown; the
        /// worker thread started inside runs outside this try.
        /// </summary>
        public static void exportbdbByType(BdbProfessionType type,bool blnAutoSave = false,string strBdbFileName = "", string key = "", string StyleSheet = "monochrome.ctb")
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                AutoCAD.AcadDocument acadDoc = (AutoCAD.AcadDocument)Autodesk.AutoCAD.ApplicationServices.DocumentExtension.GetAcadDocument(doc);
                // StyleSheet is a layout plot setting, so it stays on the active layout after the
                // export.
                acadDoc.ActiveLayout.StyleSheet = StyleSheet;

                exportbdbByTypeDeal(type, blnAutoSave, strBdbFileName, key);

            }
            catch (Exception e)

            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Runs a full export for one type into ExportForBdb\&lt;folder&gt;. It checks plot
        /// settings, clears old split-export files, optionally asks for a merge target, builds
        /// m_totalData, and plots tmp.pdf or the per-window PDFs. A worker thread then writes the
        /// .bdb with SetBdbFile and stamps the check info into the PDFs. With blnAutoSave, it also
        /// zips the folder to the chosen file.
        /// </summary>
        public static void exportbdbByTypeDeal(BdbProfessionType type, bool blnAutoSave = false, string strBdbFileName = "", string key = "")
        {
            string strAlert = SetIsOk();
            bool bsAlert = !(string.IsNullOrEmpty(strAlert));
            if (bsAlert)
            {
                System.Windows.Forms.MessageBox.Show(strAlert);
                return;
            }

            string strTimetmp;
            string strTimeAll;
            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);
            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";
            projectPathName += "ExportForBdb\\";
            Directory.CreateDirectory(projectPathName);
            // Creates the folder that every file of this export is read from and written to.
            Directory.CreateDirectory(projectPathName + m_dicType2Folder[type]);
            string pathFolder = projectPathName + m_dicType2Folder[type];
            string pathBdb = pathFolder + "\\" + m_dicType2Name[type];
            // Split export: the .bdb takes the given name. Files from an earlier run are deleted
            // when their names contain key, key with .bdb→.txt, or key with .bdb→.pdf; for
            // example, key "A_1.bdb" removes A_1.bdb, A_1.txt and A_1.pdf. For e_Pipe_H, every
            // name matching "_平面.*pdf" goes too. An empty key is contained in every name, so it
            // would clear the whole folder.
            if (strBdbFileName.Length>0)//分桩号情况下
            {
                pathBdb = projectPathName + m_dicType2Folder[type] + "\\" + strBdbFileName;
                string tmp_name = key.Replace(".bdb", ".txt");
                string tmp_pdfname = key.Replace(".bdb", ".pdf");
                var subFilePaths = Directory.GetFiles(pathFolder);
                foreach (string path in subFilePaths)
                {
                    string strName = Path.GetFileName(path);
                    do
                    {
                        if (strName.Contains(key))
                        {
                            // Deleting the same file twice is harmless, because File.Delete does
                            // not throw for a missing file.
                            File.Delete(pathFolder + "\\" + strName);
                        }
                        if (strName.Contains(tmp_name))
                        {
                            File.Delete(pathFolder + "\\" + strName);

                        }
                        if (type ==BdbProfessionType.e_Pipe_H && Regex.IsMatch(strName, "_平面.*pdf"))
                        {
                            File.Delete(pathFolder + "\\" + strName);

                        }
                        if (strName.Contains(tmp_pdfname))
                        {
                            File.Delete(pathFolder + "\\" + strName);

                        }
                    }
                    while (false);

                }
                
            }
            // The stamped PDF takes the .bdb's name and folder, for example ...\管线\管线平面.pdf.
            string pathPdfOk = Path.Combine(Path.GetDirectoryName(pathBdb), Path.GetFileNameWithoutExtension(pathBdb) + ".pdf");
            string pathBdbFolder = "";
            string strSaveMergePathName = "";
            if (blnAutoSave)
            {
                // Asks only for the merge target path. Cancelling returns before anything is
                // plotted.
                if (!Merge2Bdb(type, m_totalData.sProjectName, ref pathBdbFolder, ref strSaveMergePathName))
                {
                    return;
                }
                // With a merge target, the stamped PDF goes beside the chosen .bdb instead.
                pathPdfOk = Path.Combine(Path.GetDirectoryName(strSaveMergePathName), Path.GetFileNameWithoutExtension(strSaveMergePathName) + ".pdf");
                // For road types, all PDFs already in the folder are removed, so earlier window
                // plots are not stamped or zipped again.
                if (type == BdbProfessionType.e_Road_H || type == BdbProfessionType.e_Road_V)
                {
                    string[] filePaths = Directory.GetFiles(pathBdbFolder);
                    foreach (string path in filePaths)
                    {
                        if( path.ToLower().Contains(".pdf")) File.Delete(path);

                    }
                }
            }
            strTimeAll = "开始时间：" + DateTime.Now.ToLocalTime().ToString()+"\n";
            // Intermediate plot that SetBdbFile always reads. For e_Road_V, SetDwgToPdf copies the
            // first window's PDF here.
            string pathPdf = pathFolder + "\\tmp.pdf";

            // Must come before SetDwgToPdf, which reads listPlotWindow from the freshly built
            // m_totalData.
            InitDataInfo(type, pathBdb);

            SetDwgToPdf(pathPdf, type,pathFolder);

            // SetDwgToPdf has written SignatureContent into each plot window, so the pipe-plan
            // JSON is rebuilt to include it.
            if (type == BdbProfessionType.e_Pipe_H)
            {
                m_strAllTotalData = JsonClass.ModelToString<TotalData>(m_totalData);
            }
            bDBProgressBar = new MeldaVel.WPF.BDBProgressBar();
            bDBProgressBar.Show();
            // Same animation as in export_plan, but with a 300 ms step and a guard that stops the
            // value at 90. From 0, that is 45 steps, about 13.5 seconds.
            threadBDB = new Thread(() =>
            {
                bool isExist;
                do
                {
                    isExist = (bDBProgressBar.Value >= 90);
                    System.Threading.Thread.Sleep(300);
                    if (!isExist)
                    {
                        bDBProgressBar.Value += 2;
                    }
                    isExist = (bDBProgressBar.Value >= 90);
                } while (!isExist);
            });

            threadBDB.Start();

            // The strings are captured into locals before the worker starts, because
            // m_strAllTotalData and m_mergeStr1 are static and a later export can replace them.
            string strTotalDataJson = m_strAllTotalData;
            byte[] result = Encoding.Default.GetBytes(strTotalDataJson);


            string mergeStr = strTotalDataJson;
            string mergeStr1 = m_mergeStr1;
            // strTimetmp and strTimeAll collect a timestamp for each stage; the lambda below
            // appends to the same captured variables.
            strTimetmp = "开始打印pdf：" + DateTime.Now.ToLocalTime().ToString() + "\n";
            strTimeAll += strTimetmp;
            new Thread(new ThreadStart(() =>
            {
                bool isExist = false;

                do
                {
                    // Polls every 100 ms until PlotFactory reports that no plot is in progress.
                    Thread.Sleep(100);
                    isExist = (PlotFactory.ProcessPlotState == ProcessPlotState.NotPlotting);
                } while (!isExist);

                strTimetmp = "生成了pdf：" + DateTime.Now.ToLocalTime().ToString() + "\n";
                strTimeAll += strTimetmp;

                isExist = System.IO.File.Exists(pathPdf);
                if (isExist)
                {
                    System.Threading.Thread.Sleep(500);
                    string mergeStr2 = "ccc";
                    // Writes the .bdb from tmp.pdf and the two JSON strings. Whatever the result,
                    // the worker then sets the bar to 98, waits 1 s and closes it.
                    bool reval = GenerateBDB.SetBdbFile(pathPdf, pathBdb, "BDB_KEY_PLACEHOLDER", mergeStr, mergeStr1, mergeStr2);

                    bDBProgressBar.Dispatcher.Invoke(new Action(() => { bDBProgressBar.Value = 98; }));
                    Thread.Sleep(1000);
                    bDBProgressBar.Dispatcher.Invoke(new Action(() => { bDBProgressBar.Close(); }));
                    Thread.Sleep(500);
                    strTimetmp = "加密生成了数据：" + DateTime.Now.ToLocalTime().ToString() + "\n";
                    strTimeAll += strTimetmp;
                    if (reval)
                    {
                        // The check info set by CreateCheckInfo, or read back from the .sn file,
                        // is stamped into each PDF catalog under SzCheckInfo.
                        string strCheckInfo = m_totalData.sCheckInfo;
                        //设置检验信息
                        if (type== BdbProfessionType.e_Road_V)
                        {
                            // For e_Road_V, tmp.pdf is only a copy of the first window plot, so it
                            // is deleted and the window PDFs in the folder are stamped instead.
                            File.Delete(pathPdf);
                            string[] filePaths = Directory.GetFiles(pathBdbFolder.Length > 0 ? pathBdbFolder : pathFolder);
                            // num counts every file in the folder, not only PDFs. If it is 2 (for
                            // example, one window PDF plus the .bdb just written), the PDF is
                            // saved under the .bdb's name. Otherwise each stamped PDF keeps its
                            // own name in pathPdfOk's folder.
                            int num = filePaths.Length;
                            foreach (string path in filePaths)
                            {
                                if (!path.ToLower().Contains(".pdf"))
                                {
                                    continue;
                                }
                                string  newpath = Path.Combine(Path.GetDirectoryName(pathPdfOk), Path.GetFileNameWithoutExtension(path) + ".pdf");
                                if (num == 2)
                                    setLicenseToPdf(strCheckInfo, path, pathPdfOk);
                                else
                                setLicenseToPdf(strCheckInfo, path, newpath);

                            }
                        }
                        else
                        {
                            // The stamped copy goes to pathPdfOk, and then tmp.pdf is removed.
                            setLicenseToPdf(strCheckInfo, pathPdf, pathPdfOk);
                            File.Delete(pathPdf);

                        }

                        // The earlier archive is removed because ZipFile.CreateFromDirectory will
                        // not overwrite it. .fas files are dropped first; everything else in the
                        // folder, including any .txt snapshots and .sn files, goes into the
                        // archive.
                        if (blnAutoSave)
                        {
                            if (File.Exists(strSaveMergePathName))
                            {
                                File.Delete(strSaveMergePathName);
                            }
                            string[] filePaths = Directory.GetFiles(pathBdbFolder);
                            foreach (string path in filePaths)
                            {
                                if (path.ToLower().Contains(".fas")) File.Delete(path);

                            }
                            // With includeBaseDirectory false, the files sit at the archive root
                            // rather than under a folder named after the type.
                            ZipFile.CreateFromDirectory(pathBdbFolder, strSaveMergePathName, CompressionLevel.Optimal, false);
                           

                        }
                        System.Windows.Forms.MessageBox.Show("导出成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("导出【" + pathBdb + "】失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    }
                }
                else
                {
                    // When tmp.pdf is missing, the bar is closed at once and no .bdb is written.
                    bDBProgressBar.Dispatcher.Invoke(new Action(() => { bDBProgressBar.Close(); }));
                    System.Windows.Forms.MessageBox.Show("导出【" + pathBdb + "】失败！");
                }
            })).Start();
        }
        /// <summary>
        /// Uses the Foxit SDK to load pathPdf with an empty password, write sCheckInfo into the
        /// catalog as SzCheckInfo, and save to pathPdfOk with save flags 0. Load and save failures
        /// show a message but execution continues, and any exception is swallowed. The result is
        /// true in every case.
        /// </summary>
        public static bool setLicenseToPdf(string sCheckInfo,string pathPdf,string pathPdfOk)
        {
            try
            {
                PDFDoc doc = new PDFDoc(pathPdf);
                foxit.common.ErrorCode error_code = doc.Load(System.Text.Encoding.Default.GetBytes(""));
                if (error_code != foxit.common.ErrorCode.e_ErrSuccess)
                {
                    System.Windows.Forms.MessageBox.Show("设置pdf字典失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                
                PDFDictionary pPDFDictionary = doc.GetCatalog();
                // SetAtName stores the value as a PDF name object, not as a string object.
                pPDFDictionary.SetAtName("SzCheckInfo", sCheckInfo);
                // Save the document. You must call PDFDoc.save() before closing a PDFDoc.
                if (!(doc.SaveAs(pathPdfOk, 0)))
                {
                    System.Windows.Forms.MessageBox.Show("更新设置pdf字典失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                doc.Dispose();
            }
            catch (System.Exception e1)
            {
            }
            return true;

        }
        /// <summary>
        /// Same stamping as setLicenseToPdf, but saves to "&lt;name&gt;_Have.pdf" beside the source
        /// (a.pdf becomes a_Have.pdf). Returns false only when an exception is thrown.
        /// </summary>
        public static bool setPDFDictionary(string pathPdf,string sCheckInfo)
        {
            try
            {
                PDFDoc doc = new PDFDoc(pathPdf);
                foxit.common.ErrorCode error_code = doc.Load(System.Text.Encoding.Default.GetBytes(""));
                if (error_code != foxit.common.ErrorCode.e_ErrSuccess)
                {
                    System.Windows.Forms.MessageBox.Show("设置pdf字典失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                PDFDictionary pPDFDictionary = doc.GetCatalog();
                pPDFDictionary.SetAtName("SzCheckInfo", sCheckInfo);
                string pathNewPdf = Path.Combine(Path.GetDirectoryName(pathPdf), Path.GetFileNameWithoutExtension(pathPdf) + "_Have.pdf");
                // Save the document. You must call PDFDoc.save() before closing a PDFDoc.
                if (!(doc.SaveAs(pathNewPdf, 0)))
                {
                    System.Windows.Forms.MessageBox.Show("更新设置pdf字典失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                doc.Dispose();

            }
            catch (System.Exception e1)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Merges the type folder into a user-chosen .bdb. It copies the folder to a sibling tmp
        /// folder, moves the PDFs out beside the .bdb, deletes .txt, .sn and .fas files, zips what
        /// remains and then empties tmp. Returns false only when the dialog is cancelled.
        /// </summary>
        public static bool Merge2Bdb(BdbProfessionType type)
        {
            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);

            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";

            string pathFileTmp = projectPathName + "ExportForBdb\\" + m_dicType2Folder[type]+"\\";

            string BdbPath;
            SaveFileDialog openFileDialog = new SaveFileDialog();
            openFileDialog.InitialDirectory = "D:\\"; //注意这里写路径时要用c:\\而不是c:\
            openFileDialog.Title = "请选择导出BDB文件路径";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.SupportMultiDottedExtensions = false;
            openFileDialog.Filter = "bdb文件(*.bdb)|*.bdb|所有文件(*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                BdbPath = openFileDialog.FileName;
            }
            else
            {
                return false;
            }
            // The save dialog has already asked before overwriting, and the zip call below fails
            // if the file still exists.
            if (File.Exists(BdbPath))
            {
                File.Delete(BdbPath);

            }
            // Derives the sibling tmp folder. From "...\ExportForBdb\管线\", GetDirectoryName gives
            // "...\ExportForBdb\管线"; dropping the last character and cutting after the last
            // backslash gives "...\ExportForBdb\"; Combine then adds "tmp".
            string strDirTmp = Path.GetDirectoryName(pathFileTmp);
            string strFolderTmp = strDirTmp.Substring(0, strDirTmp.Length - 1);
            string strFolderMergeTmp = Path.Combine(strFolderTmp.Substring(0, strFolderTmp.LastIndexOf('\\') + 1), "tmp");
            CopyFolder(strDirTmp, strFolderMergeTmp);
            string[] subFilePaths = Directory.GetFiles(pathFileTmp);
            subFilePaths = Directory.GetFiles(strFolderMergeTmp);


            // The PDFs end up beside the .bdb. Those whose path contains "_平面_" are copied, so
            // they also stay in tmp and go into the archive. The others are moved and are not
            // archived.
            foreach (var item in subFilePaths)
            {
                if (item.Contains(".pdf"))
                {
                    // The target keeps the PDF's base name in the .bdb's folder. An existing file
                    // there is deleted first, because MoveTo and File.Copy without overwrite fail
                    // on an existing target.
                    string pdfFile = Path.Combine(Path.GetDirectoryName(BdbPath), Path.GetFileNameWithoutExtension(item) + ".pdf");
                    if (File.Exists(pdfFile))
                    {
                        File.Delete(pdfFile);
                    }
                    FileInfo fi = new FileInfo(item);
                    if (item.Contains("_平面_"))
                    {
                        File.Copy(item, pdfFile);
                    }
                    else
                    {
                        fi.MoveTo(pdfFile);
                    }

                }
                // These checks look for the extension anywhere in the full path, not only at its
                // end.
                if (item.Contains(".txt"))
                    File.Delete(item);
                else if (item.Contains(".sn"))
                    File.Delete(item);
                else if (item.ToLower().Contains(".fas"))
                    File.Delete(item);

            }

            //添加目录下的所有文件到Zip包中。（有压缩层次目录）   
            ZipFile.CreateFromDirectory(strFolderMergeTmp, BdbPath, CompressionLevel.Optimal, false);
            // Clears the top-level files of tmp. Entries already moved or deleted are gone, which
            // File.Delete tolerates.
            foreach (var item in subFilePaths)
            {
                File.Delete(item);

            }

            System.Windows.Forms.MessageBox.Show("导出成功！");
            return true;
        }


        /// <summary>
        /// Pipe variant of Merge2Bdb. It first checks that the pipe folder holds both a plan export
        /// and a profile export of the same project, then runs the same copy, move, delete and zip
        /// sequence with sProjectName as the dialog's default file name.
        /// </summary>
        public static bool Merge2Bdb_PipeLine(BdbProfessionType type,string sProjectName)
        {
            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);

            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";

            string pathFileTmp = projectPathName + "ExportForBdb\\" + m_dicType2Folder[type] + "\\";

            bool blnIsHave_平面 = false;
            bool blnIsHave_纵断 = false;
            string strName_平面 = "";
            string strName_纵断 = "";

            string[] subFilePaths = Directory.GetFiles(pathFileTmp);

            // The project name is the part of the file name before the marker; for example,
            // "ProjA_平面_1" gives "ProjA". A name containing "_架空线" counts as both plan and
            // profile. The last matching file decides each name, and a 平面 or 纵断 marker at position
            // 0 sets the flag but leaves the name unchanged.
            foreach (var item in subFilePaths) 
            {
                string shortName = System.IO.Path.GetFileNameWithoutExtension(item);
                if (shortName.Contains("_平面"))
                {
                    blnIsHave_平面 = true;
                    int n1 = shortName.IndexOf("_平面");
                    if (n1 > 0) strName_平面 = shortName.Substring(0, n1);

                }
                else if (shortName.Contains("_纵断"))
                {
                    blnIsHave_纵断 = true;
                    int n1 = shortName.IndexOf("_纵断");
                    if (n1 > 0) strName_纵断 = shortName.Substring(0, n1);
                }
           
                else if (shortName.Contains("_架空线"))
                {
                    blnIsHave_平面 = true;
                    blnIsHave_纵断 = true;
                    int n1 = shortName.IndexOf("_架空线");
                    if (n1 > 0) strName_平面= shortName.Substring(0, n1);
                    strName_纵断 = shortName.Substring(0, n1);
                }
                else { }
            }
            if (!blnIsHave_平面 && !blnIsHave_纵断)
            {
                System.Windows.Forms.MessageBox.Show("平面和纵断都未导出bdb！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (!blnIsHave_平面)
            {
                System.Windows.Forms.MessageBox.Show("未导出平面bdb！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (!blnIsHave_纵断)
            {
                System.Windows.Forms.MessageBox.Show("未导出纵断bdb！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            // Both names come from file names only, so plan and profile files of different
            // projects in the same folder block the merge.
            if (strName_纵断 != strName_平面)
            {
                string strValue = string.Format("平面{0}和纵断{1}的项目名称不一致，无法合并导出bdb！", strName_平面, strName_纵断);
                System.Windows.Forms.MessageBox.Show(strValue, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            string otputPath = "";
            SaveFileDialog openFileDialog = new SaveFileDialog();
            openFileDialog.InitialDirectory = "D:\\"; //注意这里写路径时要用c:\\而不是c:\
            // The dialog's default file name is the project name passed in.
            openFileDialog.FileName = sProjectName;
            openFileDialog.Title = "请选择导出BDB文件路径";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.SupportMultiDottedExtensions = false;
            openFileDialog.Filter = "bdb文件(*.bdb)|*.bdb|所有文件(*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                otputPath = openFileDialog.FileName;
            }
            else
            {
                return false;
            }
            if (File.Exists(otputPath))
            {
                File.Delete(otputPath);

            }
            string strDirTmp= Path.GetDirectoryName(pathFileTmp);
            string strFolderTmp = strDirTmp.Substring(0, strDirTmp.Length - 1);
            string strFolderMergeTmp = Path.Combine(strFolderTmp.Substring(0,strFolderTmp.LastIndexOf('\\')+1),"tmp");
            CopyFolder(strDirTmp, strFolderMergeTmp);
            subFilePaths = Directory.GetFiles(strFolderMergeTmp);


            // Handled as in Merge2Bdb: "_平面_" PDFs are copied and also archived, while the others
            // are moved out.
            foreach (var item in subFilePaths)
            {
                if (item.Contains(".pdf"))
                {
                    string pdfFile = Path.Combine(Path.GetDirectoryName(otputPath), Path.GetFileNameWithoutExtension(item) + ".pdf");
                    if (File.Exists(pdfFile))
                    {
                        File.Delete(pdfFile);
                    }
                    FileInfo fi = new FileInfo(item);
                    if (item.Contains("_平面_"))
                    {
                        File.Copy(item, pdfFile);
                    }
                    else
                    {
                        fi.MoveTo(pdfFile);
                    }

                }

                if (item.Contains(".txt"))
                    File.Delete(item);
                else if (item.Contains(".sn"))
                    File.Delete(item);
                else if (item.ToLower().Contains(".fas"))
                    File.Delete(item);

            }

            //添加目录下的所有文件到Zip包中。（有压缩层次目录）   
            ZipFile.CreateFromDirectory(strFolderMergeTmp, otputPath, CompressionLevel.Optimal, false);
            foreach (var item in subFilePaths)
            {
                File.Delete(item);

            }

            System.Windows.Forms.MessageBox.Show("导出成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return true;
        }
        //复制文件夹及文件
        public static int CopyFolder(string sourceFolder, string destFolder)
        {
            // Recursively copies sourceFolder into destFolder, replacing existing files of the
            // same name. Returns 1 on success. On any exception it shows the message and returns
            // 0, leaving whatever was copied so far; callers in this class ignore the result.
            try
            {
                //如果目标路径不存在,则创建目标路径
                if (!Directory.Exists(destFolder))
                {
                    Directory.CreateDirectory(destFolder);
                }
                //得到原文件根目录下的所有文件
                string[] files = Directory.GetFiles(sourceFolder);
                foreach (string file in files)
                {
                    string name = Path.GetFileName(file);
                    string dest = Path.Combine(destFolder, name);
                    // Deleting first lets File.Copy, called without overwrite, replace an existing
                    // copy; File.Delete ignores a missing file.
                    File.Delete(dest);
                    File.Copy(file, dest);//复制文件
                }
                //得到原文件根目录下的所有文件夹
                string[] folders = Directory.GetDirectories(sourceFolder);
                foreach (string folder in folders)
                {
                    string name = Path.GetFileName(folder);
                    string dest = Path.Combine(destFolder, name);
                    CopyFolder(folder, dest);//构建目标路径,递归复制文件
                }
                return 1;
            }
            catch (System.Exception e1)
            {
                System.Windows.Forms.MessageBox.Show(e1.Message);
                return 0;
            }
        }

        //合并杆架
        public static bool Merge2Bdb_Gallery(BdbProfessionType type, string sProjectName)
        {
            // Gallery variant: it requires plan, cross-section and profile exports with one
            // project name. Unlike the pipe merge, every PDF is moved out of tmp, so none is
            // archived.
            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);

            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";

            string pathFileTmp = projectPathName + "ExportForBdb\\" + m_dicType2Folder[type] + "\\";

            bool blnIsHave_平面 = false;
            bool blnIsHave_横断 = false;
            bool blnIsHave_纵断 = false;
            string strName_平面 = "";
            string strName_横断 = "";
            string strName_纵断 = "";

            string[] subFilePaths = Directory.GetFiles(pathFileTmp);

            foreach (var item in subFilePaths)
            {
                string shortName = System.IO.Path.GetFileNameWithoutExtension(item);
                if (shortName.Contains("_平面"))
                {
                    blnIsHave_平面 = true;
                    int n1 = shortName.IndexOf("_平面");
                    if (n1 > 0) strName_平面 = shortName.Substring(0, n1);

                }
                else if (shortName.Contains("_横断"))
                {
                    blnIsHave_横断 = true;
                    int n1 = shortName.IndexOf("_横断");
                    if (n1 > 0) strName_横断 = shortName.Substring(0, n1);
                }
                else if (shortName.Contains("_纵断"))
                {
                    blnIsHave_纵断 = true;
                    int n1 = shortName.IndexOf("_纵断");
                    if (n1 > 0) strName_纵断 = shortName.Substring(0, n1);
                }
                else { }
            }
            // All three markers must be present; the name comparisons below then check that the
            // plan name matches the other two.
            if (!blnIsHave_平面 || !blnIsHave_横断 || !blnIsHave_纵断)
            {
                System.Windows.Forms.MessageBox.Show("平面、横断和纵断有未导出bdb！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            
            if (strName_横断 != strName_平面)
            {
                string strValue = string.Format("平面{0}和横断{1}的项目名称不一致，无法合并导出bdb！", strName_平面, strName_横断);
                System.Windows.Forms.MessageBox.Show(strValue, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (strName_纵断 != strName_平面)
            {
                string strValue = string.Format("平面{0}和纵断{1}的项目名称不一致，无法合并导出bdb！", strName_平面, strName_纵断);
                System.Windows.Forms.MessageBox.Show(strValue, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            string otputPath = "";
            SaveFileDialog openFileDialog = new SaveFileDialog();
            openFileDialog.InitialDirectory = "D:\\"; //注意这里写路径时要用c:\\而不是c:\
            openFileDialog.FileName = sProjectName;
            openFileDialog.Title = "请选择导出BDB文件路径";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.SupportMultiDottedExtensions = false;
            openFileDialog.Filter = "bdb文件(*.bdb)|*.bdb|所有文件(*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                otputPath = openFileDialog.FileName;
            }
            else
            {
                return false;
            }
            if (File.Exists(otputPath))
            {
                File.Delete(otputPath);

            }
            string strDirTmp = Path.GetDirectoryName(pathFileTmp);
            string strFolderTmp = strDirTmp.Substring(0, strDirTmp.Length - 1);
            string strFolderMergeTmp = Path.Combine(strFolderTmp.Substring(0, strFolderTmp.LastIndexOf('\\') + 1), "tmp");
            CopyFolder(strDirTmp, strFolderMergeTmp);
            subFilePaths = Directory.GetFiles(strFolderMergeTmp);


            foreach (var item in subFilePaths)
            {
                if (item.Contains(".pdf"))
                {
                    string pdfFile = Path.Combine(Path.GetDirectoryName(otputPath), Path.GetFileNameWithoutExtension(item) + ".pdf");
                    if (File.Exists(pdfFile))
                    {
                        File.Delete(pdfFile);
                    }
                    FileInfo fi = new FileInfo(item);
                    // Moved rather than copied, so the gallery PDFs exist only beside the .bdb.
                    fi.MoveTo(pdfFile);

                }

                if (item.Contains(".txt"))
                    File.Delete(item);
                else if (item.Contains(".sn"))
                    File.Delete(item);
                else if (item.ToLower().Contains(".fas"))
                    File.Delete(item);

            }

            //添加目录下的所有文件到Zip包中。（有压缩层次目录）   
            ZipFile.CreateFromDirectory(strFolderMergeTmp, otputPath, CompressionLevel.Optimal, false);
            foreach (var item in subFilePaths)
            {
                File.Delete(item);

            }

            System.Windows.Forms.MessageBox.Show("导出成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return true;
        }
        //判断杆架是不是都存在
        public static bool Merge2Bdb_IsExported_Gallery(BdbProfessionType type)
        {
            // Runs the same presence and project-name checks as Merge2Bdb_Gallery without asking
            // for a path or writing anything. True means a gallery merge would pass those checks.
            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);
            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";
            string pathFileTmp = projectPathName + "ExportForBdb\\" + m_dicType2Folder[type] + "\\";

            bool blnIsHave_平面 = false;
            bool blnIsHave_横断 = false;
            bool blnIsHave_纵断 = false;
            string strName_平面 = "";
            string strName_横断 = "";
            string strName_纵断 = "";
            string[] subFilePaths = Directory.GetFiles(pathFileTmp);
            foreach (var item in subFilePaths)
            {
                string shortName = System.IO.Path.GetFileNameWithoutExtension(item);
                if (shortName.Contains("_平面"))
                {
                    blnIsHave_平面 = true;
                    int n1 = shortName.IndexOf("_平面");
                    if (n1 > 0) strName_平面 = shortName.Substring(0, n1);

                }
                else if (shortName.Contains("_横断"))
                {
                    blnIsHave_横断 = true;
                    int n1 = shortName.IndexOf("_横断");
                    if (n1 > 0) strName_横断 = shortName.Substring(0, n1);
                }
                else if (shortName.Contains("_纵断"))
                {
                    blnIsHave_纵断 = true;
                    int n1 = shortName.IndexOf("_纵断");
                    if (n1 > 0) strName_纵断 = shortName.Substring(0, n1);
                }
                else { }
            }
            if (!blnIsHave_平面 || !blnIsHave_横断 || !blnIsHave_纵断)
            {
                System.Windows.Forms.MessageBox.Show("平面、横断和纵断有未导出bdb！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (strName_横断 != strName_平面)
            {
                string strValue = string.Format("平面{0}和横断{1}的项目名称不一致，无法合并导出bdb！", strName_平面, strName_横断);
                System.Windows.Forms.MessageBox.Show(strValue, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (strName_纵断 != strName_平面)
            {
                string strValue = string.Format("平面{0}和纵断{1}的项目名称不一致，无法合并导出bdb！", strName_平面, strName_纵断);
                System.Windows.Forms.MessageBox.Show(strValue, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
        //判断管线文件都在为导出都返回
        public static bool Merge2Bdb_IsExported_Pipe(BdbProfessionType type)
        {
            // Pre-check matching Merge2Bdb_PipeLine: plan and profile must both be present, with
            // an "_架空线" file counting as both, and must share the same project prefix. Otherwise
            // it shows the specific warning and returns false.
            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);
            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";
            string pathFileTmp = projectPathName + "ExportForBdb\\" + m_dicType2Folder[type] + "\\";

            bool blnIsHave_平面 = false;
            bool blnIsHave_纵断 = false;

            string strName_平面 = "";
            string strName_纵断 = "";

            string[] subFilePaths = Directory.GetFiles(pathFileTmp);

            foreach (var item in subFilePaths)
            {
                string shortName = System.IO.Path.GetFileNameWithoutExtension(item);
                if (shortName.Contains("_平面"))
                {
                    blnIsHave_平面 = true;
                    int n1 = shortName.IndexOf("_平面");
                    if (n1 > 0) strName_平面 = shortName.Substring(0, n1);

                }
                else if (shortName.Contains("_纵断"))
                {
                    blnIsHave_纵断 = true;
                    int n1 = shortName.IndexOf("_纵断");
                    if (n1 > 0) strName_纵断 = shortName.Substring(0, n1);
                }
                else if (shortName.Contains("_架空线"))
                {
                    blnIsHave_平面 = true;
                    blnIsHave_纵断 = true;
                    int n1 = shortName.IndexOf("_架空线");
                    if (n1 > 0) strName_平面 = shortName.Substring(0, n1);
                    strName_纵断 = shortName.Substring(0, n1);
                }
                else { }
            }
            if (!blnIsHave_平面 && !blnIsHave_纵断)
            {
                System.Windows.Forms.MessageBox.Show("平面和纵断都未导出bdb！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (!blnIsHave_平面)
            {
                System.Windows.Forms.MessageBox.Show("未导出平面bdb！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (!blnIsHave_纵断)
            {
                System.Windows.Forms.MessageBox.Show("未导出纵断bdb！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (strName_纵断 != strName_平面)
            {
                string strValue = string.Format("平面{0}和纵断{1}的项目名称不一致，无法合并导出bdb！", strName_平面, strName_纵断);
                System.Windows.Forms.MessageBox.Show(strValue, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Only chooses the merge target. It sets pathBdbFolder to the type folder with a trailing
        /// backslash and strSaveMergePathName to the chosen path. It does not delete an existing
        /// file; exportbdbByTypeDeal does that just before zipping.
        /// </summary>
        public static bool Merge2Bdb(BdbProfessionType type, string sProjectName, ref string pathBdbFolder,ref string strSaveMergePathName)
        {
            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);

            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";

            pathBdbFolder = projectPathName + "ExportForBdb\\" + m_dicType2Folder[type] + "\\";
            
            SaveFileDialog openFileDialog = new SaveFileDialog();
            openFileDialog.InitialDirectory = "D:\\"; //注意这里写路径时要用c:\\而不是c:\
            openFileDialog.FileName = sProjectName;
            openFileDialog.Title = "请选择导出BDB文件路径";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.SupportMultiDottedExtensions = false;
            openFileDialog.Filter = "bdb文件(*.bdb)|*.bdb|所有文件(*.*)|*.*";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                strSaveMergePathName= openFileDialog.FileName;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Makes sure ExportForBdb and the type subfolder exist, and returns the subfolder path
        /// with a trailing backslash, for example ...\ExportForBdb\管廊\ for any gallery type.
        /// </summary>
        public static string GetExportFolder(BdbProfessionType type)
        {
            string projectPathName = System.Windows.Forms.Application.ExecutablePath;
            if (projectPathName.Length > 8) projectPathName = projectPathName.Substring(0, projectPathName.Length - 8);
            projectPathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";
            projectPathName += "ExportForBdb\\";
            Directory.CreateDirectory(projectPathName);
            Directory.CreateDirectory(projectPathName + m_dicType2Folder[type]);
            string pathBdb = projectPathName + m_dicType2Folder[type] + "\\";
            return pathBdb;
        }



    }
}
