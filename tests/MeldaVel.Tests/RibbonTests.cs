using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using DeliverySaveRibbon;
using Xunit;

namespace MeldaVel.Tests
{
    public class RibbonTests
    {
        [Fact]
        public void A_button_click_runs_the_command_it_names_whatever_its_case()
        {
            CommandTable.Load(typeof(MainClass).Assembly);
            var doc = Drawing.New();

            // as RibbonButtonEX sets it (its images can't load on Linux): the command name and a space
            new RibbonCommandHandler().Execute(new RibbonButton { CommandParameter = "getszversion " });

            Assert.Equal("\n当前市政电子报建插件的版本为：1.0.0.36\n", doc.Editor.Transcript.ToString());
        }
    }
}
