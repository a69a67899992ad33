/*
 * Code-behind for a WPF window. Its constructor only loads the layout defined in XAML, and
 * LineDemo opens it as a modal dialog.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using ApplicationAcad = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Windows;

namespace Gcode
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
