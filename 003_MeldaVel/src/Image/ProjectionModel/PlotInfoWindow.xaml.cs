/*
 * A small window whose bindings read one string property, Value2, which is backed by _plotjson.
 * Setting Value2 raises PropertyChanged, so bound controls refresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.ComponentModel;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Media.Media3D;

namespace MeldaVel
{
    /// <summary>
    /// PlotInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlotInfoWindow : Window, INotifyPropertyChanged
    {
        private string _plotjson = "";


        public PlotInfoWindow()
        {
            InitializeComponent();
            // Making the window its own data context lets XAML bindings resolve Value2 directly.
            this.DataContext = this;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPeropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public string Value2
        {
            get { return _plotjson; }
            // Raises the change notification on every set, even when the new value equals the old
            // one.
            set
            {
                _plotjson = value;
                OnPeropertyChanged("Value2");
            }
        }

    }
}
