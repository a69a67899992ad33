/*
 * When AutoCAD loads this assembly, the ExtensionApplication attribute makes it call Initialize,
 * which adds one ribbon tab and fills ten panels with ready-made buttons taken from the static
 * fields of RibbonButtonInfos. Each button is a RibbonButtonEX that already carries its own text,
 * image and command, so this class only decides which buttons appear, in which panel and in what
 * order. Terminate removes nothing.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using RibbonLibrary.Controls;

[assembly: ExtensionApplication(typeof(DeliverySaveRibbon.RibbonStart))]

namespace DeliverySaveRibbon
{
    /// <summary>
    /// 插件入口：加载时创建市政电子报建功能区
    /// </summary>
    public class RibbonStart : IExtensionApplication
    {
        /// <summary>
        /// Runs once at load and expects ComponentManager.Ribbon to be non-null; if the ribbon does
        /// not exist yet, the dereference throws before any panel is added.
        /// </summary>
        public void Initialize()
        {
            RibbonTab tab = ComponentManager.Ribbon.AddTab("市政电子报建", "MeldaVel", true);
            // Panels appear in the order AddPanel is called, and buttons appear in argument order,
            // so reordering these arguments reorders the buttons on screen.
            AddButtons(tab.AddPanel("市政管线"), RibbonButtonInfos.R1PipePlanDataGet, RibbonButtonInfos.R1VerticalDataGet, RibbonButtonInfos.R1PipePlanOutPutBdb,
                RibbonButtonInfos.R2PlanDataGet, RibbonButtonInfos.R2VerticalDataGet, RibbonButtonInfos.R2OutPutBdb);
            AddButtons(tab.AddPanel("设备安装工程"), RibbonButtonInfos.R1FactoryDataGet, RibbonButtonInfos.R2FactoryDataGet);
            AddButtons(tab.AddPanel("管廊工程"), RibbonButtonInfos.R1GarPlan, RibbonButtonInfos.R1Ga1DataGet, RibbonButtonInfos.R1Ga2DataGet, RibbonButtonInfos.GalerryOutPutBdb,
                RibbonButtonInfos.R1Ga1OutPutBdb, RibbonButtonInfos.R2Ga1DataGet, RibbonButtonInfos.R2GarHorizalDataGet, RibbonButtonInfos.R2Ga2DataGet, RibbonButtonInfos.R2Ga2OutPutBdb);
            AddButtons(tab.AddPanel("城市道路"), RibbonButtonInfos.R1CityRoad);
            AddButtons(tab.AddPanel("公路工程"), RibbonButtonInfos.R1Highway);
            AddButtons(tab.AddPanel("桥梁工程"), RibbonButtonInfos.R1BriagePlan, RibbonButtonInfos.R1BriageOutPutBdb);
            AddButtons(tab.AddPanel("河道工程"), RibbonButtonInfos.R1RiverPlan, RibbonButtonInfos.R1RiverOutPutBdb);
            AddButtons(tab.AddPanel("采集工程"), RibbonButtonInfos.RibbonCollectPipe, RibbonButtonInfos.RibbonCollectFactory, RibbonButtonInfos.RibbonCollectGallery,
                RibbonButtonInfos.RibbonCollectRiver, RibbonButtonInfos.RibbonCollectRoad, RibbonButtonInfos.RibbonCollectBriage, RibbonButtonInfos.RibbonCollectRailway);
            AddButtons(tab.AddPanel("导出类工程"), RibbonButtonInfos.OutPutBdb_RoadBase);
            // This panel mixes the variants suffixed _1 with the unsuffixed buttons; each is a
            // separate field and shows as its own button.
            AddButtons(tab.AddPanel("轨道交通行业"), RibbonButtonInfos.R1MainStation_1, RibbonButtonInfos.R1Range_1, RibbonButtonInfos.R1Car_1, RibbonButtonInfos.R1Attatch_1,
                RibbonButtonInfos.R1MainStation, RibbonButtonInfos.R1AttatchStation, RibbonButtonInfos.R1GroundStation, RibbonButtonInfos.R1RangeAttatch,
                RibbonButtonInfos.R1UnderRange, RibbonButtonInfos.R1HighLevelRange, RibbonButtonInfos.R1RoadRangeH, RibbonButtonInfos.R1RoadRangeV,
                RibbonButtonInfos.R1CarBaseStation, RibbonButtonInfos.R1FormCollectRailSubAll, RibbonButtonInfos.R1FormCollectRailSubV,
                RibbonButtonInfos.R1RailWay_Zhanfang, RibbonButtonInfos.R1RailWay_Shengchan, RibbonButtonInfos.R1RailWay_Changzhan, RibbonButtonInfos.OutPromiseFile);
        }

        public void Terminate()
        {
        }

        /// <summary>
        /// Appends each button to the panel's Items in the order given; with no buttons the panel
        /// is left empty.
        /// </summary>
        private static void AddButtons(RibbonPanelSource panelSource, params RibbonButtonEX[] buttons)
        {
            foreach (RibbonButtonEX button in buttons)
                panelSource.Items.Add(button);
        }
    }
}
