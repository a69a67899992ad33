using Autodesk.Windows;
using System.Windows;

namespace MeldaVel
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
    }
}
