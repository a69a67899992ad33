/*
 * A progress window whose Value setter can be called from any thread and updates the bar on the
 * window's thread.
 */
using System;
using System.Windows;

namespace MeldaVel.WPF
{
    /// <summary>
    /// 导出 bdb 时的进度窗口
    /// </summary>
    public partial class BDBProgressBar : Window
    {
        // 后台线程也会读写 Value，这里保存一份，界面更新交给窗口线程
        private double m_value;

        public BDBProgressBar()
        {
            InitializeComponent();
        }

        public double Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                if (Dispatcher.CheckAccess())
                    progressBar.Value = value;
                else
                    Dispatcher.BeginInvoke(new Action(() => { progressBar.Value = m_value; }));
            }
        }
    }
}
