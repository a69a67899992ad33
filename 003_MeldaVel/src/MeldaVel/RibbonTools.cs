/*
 * Extension methods that build a ribbon from the top down. AddTab adds a tab to a RibbonControl,
 * AddPanel wraps a new RibbonPanelSource in a RibbonPanel on that tab, and AddSplitButton adds a
 * split button to the source. Each method returns the object the next step extends, so calls chain
 * as control, tab, panel source and then button.
 */
using Autodesk.Windows;
using System.Windows.Controls;

namespace DeliverySaveRibbon
{
    /// <summary>
    /// 功能区工具帮助类
    /// </summary>
    public static class RibbonTools
    {
        /// <summary>
        /// 核心方法，通过调用此方法添加Tab
        /// </summary>
        /// <param name="ribbonCtrl">ribbonControl控件</param>
        /// <param name="title">Tab标题</param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public static RibbonTab AddTab(this RibbonControl ribbonCtrl, string title,string ID,bool isActive)
        {
            RibbonTab tab = new RibbonTab();
            tab.Title = title;
            tab.Id = ID;
            ribbonCtrl.Tabs.Add(tab);
            // The tab is added to Tabs whatever isActive is; the flag only decides whether it is
            // set as the active tab.
            tab.IsActive = isActive;
            return tab;
        }

        /// <summary>
        /// 核心方法，通过调用此方法添加Panel
        /// </summary>
        /// <param name="tab">上面创建的tab对象</param>
        /// <param name="title">panel标题</param>
        /// <returns></returns>
        public static RibbonPanelSource AddPanel(this RibbonTab tab, string title)
        {
            RibbonPanelSource src = new RibbonPanelSource();
            src.Title = title;
            RibbonPanel panel = new RibbonPanel();
            panel.Source = src;// 用的RibbonPanel而不是RibbonPanelBreak
            tab.Panels.Add(panel);
            // The source is returned rather than the panel because buttons are added to the
            // source's Items.
            return src;
        }

        /// <summary>
        /// 核心方法，用于向panelSource内添加splitbutton
        /// </summary>
        /// <param name="panelSource">上面创建的src对象</param>
        /// <param name="text">splitButton的文字</param>
        /// <param name="size">controll的尺寸</param>
        /// <param name="orient">下拉菜单出现的方位</param>
        /// <returns></returns>
        public static RibbonSplitButton AddSplitButton(this RibbonPanelSource panelSource, string text,RibbonItemSize size,System.Windows.Controls.Orientation orient)
        {
            RibbonSplitButton split = new RibbonSplitButton();
            split.Text = text;
            // Both the text and the image are shown, and the new button is appended after any
            // items already in the source.
            split.ShowText = true;
            split.Size = size;
            split.ShowImage = true;
            split.Orientation = orient;
            panelSource.Items.Add(split);
            return split;
        }
    }
}
