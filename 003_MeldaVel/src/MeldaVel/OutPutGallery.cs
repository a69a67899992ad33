/*
 * Exports pipe data by zipping the "pipe" folder under the roaming application data folder into a
 * file the user picks, and reads the current layout's plot settings into a model. The export
 * checks that PipeH.bdb and PipeV.bdb both exist, asks for a destination with a save dialog,
 * removes any existing file there, then zips. GetSignatureModel reads the layout through a
 * transaction the caller supplies and returns its settings as a model.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;

namespace MeldaVel
{
    public class OutputGallery
    {
		private static WPF.BDBProgressBar bDBProgressBar;
        static Thread threadBDB;
        static Thread thread;

        public static void exportbdbFun()
        {
            // 设置默认路径
            string currPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\";
            // The path is joined by plain concatenation, so currPath must keep its trailing
            // backslash.
            string bdbfile = currPath + "pipe\\PipeH.bdb";
            // Both files must exist; if either is missing, a message names it and nothing is
            // written.
            bool fileExists = File.Exists(bdbfile);
            if (fileExists == false)
            {
                System.Windows.MessageBox.Show("未找到分项【" + bdbfile + "】文件！");
                return;
            }
            string bdbfile2 = currPath + "pipe\\PipeV.bdb";
            fileExists = File.Exists(bdbfile2);
            if (fileExists == false)
            {
                System.Windows.MessageBox.Show("未找到分项【" + bdbfile2 + "】文件！");
                return;
            }
            // 初始化文件路径
            string zipfile;

            //获取保存文件路径
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.InitialDirectory = "D:\\";
            sfd.Title = "请选择导出BDB文件路径";
            sfd.RestoreDirectory = true;
            sfd.SupportMultiDottedExtensions = false;
            sfd.Filter = "bdb文件(*.bdb)|*.bdb|所有文件(*.*)|*.*";
            // Cancelling the dialog ends the export without writing anything.
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                zipfile = sfd.FileName;
            }
            else
            {
                return;
            }

            // CreateFromDirectory throws if the target already exists, so any existing file is
            // deleted first. The whole folder is zipped, not only the two checked files, and
            // entries sit under a "pipe" folder because includeBaseDirectory is true.
            if (File.Exists(zipfile))
                File.Delete(zipfile);

            // 进行文件压缩
            ZipFile.CreateFromDirectory(currPath + "pipe\\", zipfile, CompressionLevel.Optimal, true);

            System.Windows.MessageBox.Show("导出成功！");

        }

        //获取绘图参数
        private static SignatureModel GetSignatureModel(Transaction acTrans)
        {
            try
            {
                SignatureModel signatureModel = new SignatureModel();
                //获取当前布局
                var CurrentLayout = LayoutManager.Current;
                // The layout is opened read-only through the caller's transaction, which must
                // belong to the current database.
                var layout = acTrans.GetObject(CurrentLayout.GetLayoutId(CurrentLayout.CurrentLayout), OpenMode.ForRead) as Layout;
                //获取窗口
                var windowProp = layout.PlotWindowArea;
                // The max corner is stored first and the min corner second.
                signatureModel.WindowArea =
                    new List<WindowAreaPoint>
                    {
                        new WindowAreaPoint{X=windowProp.MaxPoint.X,Y=windowProp.MaxPoint.Y },
                        new WindowAreaPoint{X=windowProp.MinPoint.X,Y=windowProp.MinPoint.Y }
                    };
                //打印偏移
                signatureModel.PlotOrigin = layout.PlotOrigin.ToString();
                //自定义打印比例
                signatureModel.CucstomPrintScale = (layout.CustomPrintScale.Denominator / layout.CustomPrintScale.Numerator).ToString("f3");
                //打印图纸方向
                signatureModel.PlotRotation = layout.PlotRotation.ToString();
                //打印比例
                signatureModel.StdScale = layout.StdScale.ToString();
                //标准比例
                signatureModel.StdScaleType = layout.StdScaleType.ToString();
                //打印格式
                signatureModel.PlotPaperUnits = layout.PlotPaperUnits.ToString();
                //图纸尺寸
                signatureModel.PlotPapersize = layout.PlotPaperSize.ToString();
                //页边距
                signatureModel.PlotPaperMargins = layout.PlotPaperMargins.ToString();
                // The custom scale is denominator over numerator with three decimals, so a 1:50
                // scale becomes "50.000"; other settings keep their ToString text.
                return signatureModel;
            }
            catch (Exception)
            {
                // Any failure, such as a missing layout, returns null, so callers must check for
                // null.
                return null;
            }
        }

    }
}
