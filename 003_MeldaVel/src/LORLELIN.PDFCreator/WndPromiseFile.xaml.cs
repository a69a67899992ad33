/*
 * Exports a plain-text letter of commitment for the current project. The constructor pre-fills the
 * project name from the shared OutputBdbManager.m_totalData. Save asks for a target path, builds
 * the text with GetPromiseText, writes it as UTF-8 and closes with a true dialog result.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using MeldaVel;

namespace LORLELIN.PDFCreator
{
    /// <summary>
    /// 导出当前项目的承诺书（文本文件）
    /// </summary>
    public partial class WndPromiseFile : Window
    {
        public WndPromiseFile()
        {
            InitializeComponent();
            // m_totalData is shared state filled elsewhere; when it is null the text box keeps its
            // XAML content, and a null project name shows as empty.
            if (OutputBdbManager.m_totalData != null)
                txtProjectName.Text = OutputBdbManager.m_totalData.sProjectName ?? "";
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string sProjectName = txtProjectName.Text.Trim();
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = "请选择承诺书保存路径";
            dlg.Filter = "文本文件(*.txt)|*.txt";
            // For example, the name "A桥" gives the default file name "A桥_承诺书.txt", while an empty
            // name gives just "承诺书.txt".
            dlg.FileName = (string.IsNullOrEmpty(sProjectName) ? "" : sProjectName + "_") + "承诺书.txt";
            // Cancelling the dialog writes nothing and leaves the window open.
            if (dlg.ShowDialog() != true)
                return;

            // WriteAllText replaces any existing file at that path.
            File.WriteAllText(dlg.FileName, GetPromiseText(sProjectName), Encoding.UTF8);
            MessageBox.Show("导出成功！");
            DialogResult = true;
        }

        private static string GetPromiseText(string sProjectName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("承诺书");
            sb.AppendLine();
            sb.AppendLine("项目名称：" + sProjectName);
            sb.AppendLine();
            sb.AppendLine("本单位承诺：所提交的市政工程电子报建文件（BDB文件及其中的图纸与数据）真实、准确、完整，");
            sb.AppendLine("与报建图纸内容一致。如有不实，本单位愿承担由此产生的一切责任。");
            sb.AppendLine();
            sb.AppendLine("承诺单位（盖章）：");
            sb.AppendLine();
            // The date is the day of export in the machine's local time, not a date taken from the
            // project data.
            sb.AppendLine("日期：" + DateTime.Now.ToString("yyyy年MM月dd日"));
            return sb.ToString();
        }
    }
}
