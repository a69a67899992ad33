/*
 * Collects a PDF path and a check text, validates both, then passes them to
 * OutputBdbManager.setPDFDictionary and reports its boolean result to the user.
 */
using System.IO;
using System.Windows;
using Microsoft.Win32;
using MeldaVel;

namespace LORLELIN.PDFCreator
{
    /// <summary>
    /// 选择一个 PDF，把校验信息写入其目录（另存为 *_Have.pdf）
    /// </summary>
    public partial class WndSetLicenseToPdf : Window
    {
        public WndSetLicenseToPdf()
        {
            InitializeComponent();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "请选择PDF文件";
            dlg.Filter = "PDF文件(*.pdf)|*.pdf";
            if (dlg.ShowDialog() == true)
                txtPdfPath.Text = dlg.FileName;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string pathPdf = txtPdfPath.Text.Trim();
            string sCheckInfo = txtCheckInfo.Text.Trim();
            // Checks run in order, so a missing file is reported before the check text is
            // examined; both inputs are trimmed, so whitespace-only text counts as empty.
            if (!File.Exists(pathPdf))
            {
                MessageBox.Show("请选择存在的PDF文件！");
                return;
            }
            if (string.IsNullOrEmpty(sCheckInfo))
            {
                MessageBox.Show("请输入校验信息！");
                return;
            }
            // Only a true result closes the window; on false the window stays open, so the user
            // can correct the input and try again.
            if (OutputBdbManager.setPDFDictionary(pathPdf, sCheckInfo))
            {
                MessageBox.Show("设置成功！");
                DialogResult = true;
            }
            else
                MessageBox.Show("设置失败！");
        }
    }
}
