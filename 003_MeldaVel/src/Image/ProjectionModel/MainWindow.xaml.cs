/*
 * Collects pipe records from AutoCAD drawing entities into a grid. The button handler repeatedly
 * asks for an entity, and for each line or polyline it asks for a point that sets the pipe's
 * direction. It then appends a CPipeInfo with formatted endpoints and length to a static
 * collection bound to DG1. Escape closes the window, and closing it queues a command string to the
 * active document.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Forms.Integration;
using Autodesk.AutoCAD.ApplicationServices;
using MeldaVel.interactive.input;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows.Markup;
using Autodesk.AutoCAD.EditorInput;

namespace MeldaVel
{
   public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so every MainWindow instance shares the same records and they outlive a closed
        /// window; the numbering in Button_Click continues from the existing Count.
        /// </summary>
        public static ObservableCollection<CPipeInfo> list = new ObservableCollection<CPipeInfo>();
        public MainWindow()
        {
            InitializeComponent();
            // The grid is bound to the shared collection, so each Add in Button_Click shows up in
            // it with no manual refresh.
            DG1.DataContext = list;
            this.KeyDown += SignatureWindow_KeyDown;
        }

        void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }
        /// <summary>
        /// Exposes the ProjectName text box content to callers outside the window.
        /// </summary>
        public string getProjectName()
        {
            return ProjectName.Text;
        }

        //存储数据
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Keeps prompting until SelectEntity.Select returns null, so several pipes can be
            // captured in one click. Entities that are neither Line nor Polyline only print a
            // message, and the loop asks again.
            while (true)
            {
                var entID = SelectEntity.Select("\n 请选择一个实体", null);
                if (entID != null) //选择到了实体
                {
                    // en-US keeps the decimal separator a dot whatever the system culture is.
                    System.Globalization.CultureInfo MyCultureInfo
               = new System.Globalization.CultureInfo("en-US");
                    Line line = entID as Line;
                    if (line != null)
                    {
                        Point3d pt = PickPoint.Pick("请选择开始点");
                        double Dis1 = pt.DistanceTo(line.StartPoint);
                        double Dis2 = pt.DistanceTo(line.EndPoint);
                        // The endpoint nearer the picked point becomes StartPos. Example: for a
                        // line from (0,0,0) to (10,0,0) picked at (1,0,0), Dis1 = 1 and Dis2 = 9,
                        // so the line keeps its own direction. On a tie the end point is used as
                        // the start.
                        if (Dis1 < Dis2)
                        {
                            // The name is the prefix plus the 1-based position, so the third
                            // record gets 3. Length keeps one decimal, so 12.34 becomes 12.3.
                            list.Add(new CPipeInfo { PipeName="规划供水"+(list.Count+1).ToString() ,StartPos = line.StartPoint.ToString("f3", MyCultureInfo), EndPos = line.EndPoint.ToString("f3", MyCultureInfo), Length = line.Length.ToString("f1", MyCultureInfo), Diameter = "" });
                        }
                        else
                        {
                            list.Add(new CPipeInfo { PipeName = "规划供水" + (list.Count + 1).ToString(), StartPos = line.EndPoint.ToString("f3", MyCultureInfo), EndPos = line.StartPoint.ToString("f3", MyCultureInfo), Length = line.Length.ToString("f1", MyCultureInfo), Diameter = "" });
                        }
                    }
                    else
                    {
                        Polyline pLine = entID as Polyline;
                        if (pLine != null)
                        {
                            Point3d pt = PickPoint.Pick("请选择开始点");
                            double Dis1 = pt.DistanceTo(pLine.StartPoint);
                            double Dis2 = pt.DistanceTo(pLine.EndPoint);
                            if (Dis1 < Dis2)
                            {
                                // Uses the same direction rule as lines, but Diameter is not set
                                // here, so it stays null rather than empty.
                                list.Add(new CPipeInfo { PipeName = "规划供水" + (list.Count + 1).ToString(), StartPos = pLine.StartPoint.ToString("f3", MyCultureInfo), EndPos = pLine.EndPoint.ToString("f3", MyCultureInfo), Length = pLine.Length.ToString("f1", MyCultureInfo)});
                            }
                            else
                            {
                                list.Add(new CPipeInfo { PipeName = "规划供水" + (list.Count + 1).ToString(), StartPos = pLine.EndPoint.ToString("f3", MyCultureInfo), EndPos = pLine.StartPoint.ToString("f3", MyCultureInfo), Length = pLine.Length.ToString("f1", MyCultureInfo) });
                            }
                        }
                        else
                        {
                            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                            doc.Editor.WriteMessage("请重新直线或者多段线选择。");
                        }
                    }
                }
                else
                {
                    break;
                }
            }
            
        }

        /// <summary>
        /// Runs after the window has closed and queues the string on the active document's command
        /// line, activating that document and echoing the command.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Document doc1 = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc1.SendStringToExecute("(command ^C)\n", true, false, true);
        }
    }
}
