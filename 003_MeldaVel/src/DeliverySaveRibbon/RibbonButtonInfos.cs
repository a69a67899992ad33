/*
 * Builds the buttons for an Autodesk.Windows ribbon, with one static read-only property per
 * command. Each getter creates a new RibbonButtonEX from a label, a large vertical layout and a
 * command string. It then sets a button image and a hover image path, and attaches a RibbonToolTip
 * whose title, content and command repeat the button's own values. Every getter follows this same
 * order and stores its button in one shared static field before returning it, so that field only
 * holds the button built by the most recent property read. Image paths are made by appending a
 * relative Images path to CurPaht.curPaht, and all getters but one use the same picture file.
 */
using RibbonLibrary.Controls;
using System;
using System.Windows.Controls;

namespace DeliverySaveRibbon
{
    /// <summary>
    /// Nothing is cached. Reading a property twice gives two separate button objects, each with its
    /// own tooltip and bitmap. A caller that adds a button to a panel and later needs to reach it
    /// should read the property once and keep that reference.
    /// </summary>
    public static class RibbonButtonInfos
    {
        /// <summary>
        /// Every getter writes this shared slot. It is null until the first property read, and
        /// after that it points to the last button built by any property, which may not be the one
        /// a caller holds. No getter reads it before assigning it, so its initial null is never
        /// dereferenced in this class.
        /// </summary>
        private static RibbonButtonEX lineBtn = null;

        /// <summary>
        /// This getter is the pattern for every property below: construct, set the image, build the
        /// tooltip, attach it, set the hover path, return. The label and command given to the
        /// constructor must be kept in step by hand with the tooltip's title, content and command
        /// further down, because nothing copies them across. R2PlanDataGet builds a button with
        /// this same command string.
        /// </summary>
        public static RibbonButtonEX R1PipePlanDataGet
        {
            get
            {
                // The arguments are the visible label, RibbonItemSize.Large, Orientation.Vertical
                // from System.Windows.Controls, and the command string. Every button in this class
                // uses the Large and Vertical pair, so any button that should look different needs
                // its own values here.
                lineBtn = new RibbonButtonEX("平面数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1PipePlanDataGet");
                // The path is built by plain string concatenation, so CurPaht.curPaht must end
                // with a backslash. With "C:\Plugin\" the result is "C:\Plugin\Images\szpdf.PNG",
                // but "C:\Plugin" would give "C:\PluginImages\szpdf.PNG".
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                // A new tooltip is built on every call, so no two buttons share a tooltip object,
                // and editing one button's tooltip later leaves all the others unchanged.
                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                // Title and Content both get the button's label text, so the tooltip heading and
                // body show the same words. A label change needs the constructor argument and both
                // of these lines edited.
                toolTip.Title = "平面数据提取";
                toolTip.Content = "平面数据提取";
                // This is the same command string the button was constructed with, and the tooltip
                // displays it as the command name. If either copy is renamed without the other,
                // the tooltip shows a name that differs from the one the button was built with.
                toolTip.Command = "R1PipePlanDataGet";
                toolTip.ExpandedContent = "";
                // UriKind.Absolute makes the Uri constructor throw UriFormatException when the
                // concatenated path is not rooted, and that exception aborts the whole getter
                // before any button is returned. The path literal is written again here rather
                // than reused from SetImg, so a picture change must edit both.
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                // This bitmap is used only as the tooltip's expanded image. The button's own image
                // comes from the path string handed to SetImg.
                toolTip.ExpandedImage = bitmap;
                // The tooltip is linked to the button by reference. lineBtn here is the instance
                // created at the top of this getter, because the field was reassigned there, so
                // the tooltip cannot end up on a button from an earlier read.
                lineBtn.ToolTip = toolTip;

                #endregion
                // This gets the same path string as SetImg, so the hover and normal images name
                // the same file. Changing the picture means editing SetImg, this assignment and
                // the BitmapImage Uri together.
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                // The getter returns the field's current value, which is the button just built. A
                // later read of any property overwrites the field, but the reference already
                // returned to this caller stays unchanged.
                return lineBtn;
            }
        }

        /// <summary>
        /// The property name and the command string differ. The button and tooltip use
        /// "R1PipeVerticelDataGet", so searching the code for "R1VerticalDataGet" will not find the
        /// command name. R2VerticalDataGet builds a button with this same command.
        /// </summary>
        public static RibbonButtonEX R1VerticalDataGet
        {
            get
            {
                // R2VerticalDataGet, R1Ga2DataGet and R2Ga2DataGet use this same label. The label
                // alone therefore does not say which of these four buttons was pressed; only the
                // command strings tell this pair apart from the Ga2 pair.
                lineBtn = new RibbonButtonEX("纵断数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1PipeVerticelDataGet");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "纵断数据提取";
                toolTip.Content = "纵断数据提取";
                // This must be spelled exactly like the constructor's command string above,
                // including the "Verticel" spelling. Correcting the spelling in only one place
                // would make the tooltip and the button disagree.
                toolTip.Command = "R1PipeVerticelDataGet";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                // This hover path repeats the image used throughout this class. No getter here
                // gives a separate hover picture, even though the property exists on
                // RibbonButtonEX.
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// This is one of seven properties with the label "输出BDB", and together they use five
        /// different command strings. This one's command, "R1PipePlanOutPutBdb", is also used by
        /// R2OutPutBdb. The rest are GalerryOutPutBdb, used twice, and R1Ga1OutPutBdb,
        /// R1BriageOutPutBdb and R1RiverOutPutBdb, used once each.
        /// </summary>
        public static RibbonButtonEX R1PipePlanOutPutBdb
        {
            get
            {
                // The label mixes Chinese text with a Latin acronym. The tooltip title and content
                // repeat it exactly, so a rename has to keep all three copies identical.
                lineBtn = new RibbonButtonEX("输出BDB", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1PipePlanOutPutBdb");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "输出BDB";
                toolTip.Content = "输出BDB";
                // The command name here is the same as the property name. That is not true of
                // every property, so check the constructor argument rather than the property name
                // when tracing a button to its command.
                toolTip.Command = "R1PipePlanOutPutBdb";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// 市政管线
        /// </summary>
        public static RibbonButtonEX R2PlanDataGet
        {
            // This builds the same button as R1PipePlanDataGet, with the same label, command
            // string "R1PipePlanDataGet" and images. Only the property name differs, so both read
            // paths give equivalent but separate objects. A command rename has to be made in both
            // properties.
            get
            {
                // The command argument starts with R1 even though the property starts with R2. The
                // property prefix therefore says nothing about which command string a button
                // carries.
                lineBtn = new RibbonButtonEX("平面数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1PipePlanDataGet");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "平面数据提取";
                toolTip.Content = "平面数据提取";
                // This must stay equal to the constructor's command string above, which is itself
                // shared with R1PipePlanDataGet. A change here alone would split the tooltip from
                // the button in both properties' sense.
                toolTip.Command = "R1PipePlanDataGet";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        public static RibbonButtonEX R2VerticalDataGet
        {
            get
            {
                // This builds the same configuration as R1VerticalDataGet, including the
                // "R1PipeVerticelDataGet" command and its spelling. Both properties must be edited
                // together to keep the two buttons identical.
                lineBtn = new RibbonButtonEX("纵断数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1PipeVerticelDataGet");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "纵断数据提取";
                toolTip.Content = "纵断数据提取";
                // The tooltip repeats the shared command string. Four properties in this class
                // show the same label, so this command string is what tells this button apart from
                // the Ga2 ones.
                toolTip.Command = "R1PipeVerticelDataGet";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        public static RibbonButtonEX R2OutPutBdb
        {
            get
            {
                // This mirrors R1PipePlanOutPutBdb: same label, same command "R1PipePlanOutPutBdb"
                // and same images. Any change made to one of the two getters has to be repeated in
                // the other to keep them equal.
                lineBtn = new RibbonButtonEX("输出BDB", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1PipePlanOutPutBdb");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "输出BDB";
                toolTip.Content = "输出BDB";
                // The tooltip names the same command as R1PipePlanOutPutBdb's tooltip, so the
                // expanded tooltips of the two buttons look exactly alike.
                toolTip.Command = "R1PipePlanOutPutBdb";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        //设备安装工程
        public static RibbonButtonEX R1FactoryDataGet
        {
            // This builds the button with command "R1FactoryDataGet", which matches the property
            // name. R2FactoryDataGet builds an identical button with the same label, command and
            // images.
            get
            {
                // The label appears only here and in R2FactoryDataGet, so it is unique to this
                // command among the buttons in this class.
                lineBtn = new RibbonButtonEX("场站数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1FactoryDataGet");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "场站数据提取";
                toolTip.Content = "场站数据提取";
                toolTip.Command = "R1FactoryDataGet";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// This is a full copy of R1FactoryDataGet. Two properties with different names return
        /// equivalent buttons, and both must be updated together when the label, command or image
        /// changes.
        /// </summary>
        public static RibbonButtonEX R2FactoryDataGet
        {
            get
            {
                lineBtn = new RibbonButtonEX("场站数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1FactoryDataGet");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "场站数据提取";
                toolTip.Content = "场站数据提取";
                // The command here is deliberately spelled as in R1FactoryDataGet, despite the R2
                // property name; the two properties share one command string.
                toolTip.Command = "R1FactoryDataGet";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// This uses the label shared by six properties: R1PipePlanDataGet, R2PlanDataGet,
        /// R1GarPlan, R2Ga1DataGet, R1BriagePlan and R1RiverPlan. Its command, "R1GarPlan", is
        /// shared with R2Ga1DataGet.
        /// </summary>
        public static RibbonButtonEX R1GarPlan
        {
            get
            {
                // "R1GarPlan" is one of four distinct command strings behind that shared label;
                // the others are R1PipePlanDataGet, R1BriagePlan and R1RiverPlan.
                lineBtn = new RibbonButtonEX("平面数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1GarPlan");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "平面数据提取";
                toolTip.Content = "平面数据提取";
                // The tooltip's command equals the property name here. That makes it easy to
                // confuse with R2Ga1DataGet, which shows this same command under a different
                // property name.
                toolTip.Command = "R1GarPlan";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// The label is shared only with R2GarHorizalDataGet, and both carry the command
        /// "R1Ga1DataGet". Note that R2Ga1DataGet, despite its similar name, builds a different
        /// button.
        /// </summary>
        public static RibbonButtonEX R1Ga1DataGet
        {
            get
            {
                // The command string here equals the property name, and R2GarHorizalDataGet
                // repeats it verbatim.
                lineBtn = new RibbonButtonEX("横断面数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1Ga1DataGet");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "横断面数据提取";
                toolTip.Content = "横断面数据提取";
                toolTip.Command = "R1Ga1DataGet";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                // This returns the button just stored in the shared field, before any other getter
                // can overwrite it.
                return lineBtn;

            }
        }

        /// <summary>
        /// The command "R1Ga2DataGet" is also used by R2Ga2DataGet. The label is the one shared
        /// with the two vertical-data properties above, so four buttons look alike.
        /// </summary>
        public static RibbonButtonEX R1Ga2DataGet
        {
            get
            {
                lineBtn = new RibbonButtonEX("纵断数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1Ga2DataGet");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "纵断数据提取";
                toolTip.Content = "纵断数据提取";
                // This command string is what separates this button from R1VerticalDataGet, whose
                // label is identical but whose command is "R1PipeVerticelDataGet".
                toolTip.Command = "R1Ga2DataGet";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;

            }
        }

        /// <summary>
        /// The command "GalerryOutPutBdb" matches this property's name, including its spelling, and
        /// is also used by R2Ga2OutPutBdb.
        /// </summary>
        public static RibbonButtonEX GalerryOutPutBdb
        {
            get
            {
                // Any spelling change to "GalerryOutPutBdb" has to be made here, in the tooltip
                // below, and in both places inside R2Ga2OutPutBdb.
                lineBtn = new RibbonButtonEX("输出BDB", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "GalerryOutPutBdb");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "输出BDB";
                toolTip.Content = "输出BDB";
                toolTip.Command = "GalerryOutPutBdb";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// This is the only property with the command "R1Ga1OutPutBdb", though its label is the
        /// same as six other export buttons.
        /// </summary>
        public static RibbonButtonEX R1Ga1OutPutBdb
        {
            get
            {
                // The command keeps the same pattern as the property name; the tooltip below must
                // repeat it unchanged.
                lineBtn = new RibbonButtonEX("输出BDB", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1Ga1OutPutBdb");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "输出BDB";
                toolTip.Content = "输出BDB";
                toolTip.Command = "R1Ga1OutPutBdb";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }


        //管廊工程
        public static RibbonButtonEX R2Ga1DataGet
        {
            // The name resembles R1Ga1DataGet, but this builds the same button as R1GarPlan, with
            // the same label, the command "R1GarPlan" and the same images. Trace its behaviour
            // through that command string, not through the property name.
            get
            {
                // The command argument comes from R1GarPlan, not from this property's name, so
                // renaming R1GarPlan's command without this one would separate the two.
                lineBtn = new RibbonButtonEX("平面数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1GarPlan");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "平面数据提取";
                toolTip.Content = "平面数据提取";
                toolTip.Command = "R1GarPlan";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// This mirrors R1Ga1DataGet: same label, command "R1Ga1DataGet" and images. Only the
        /// property name, including its own spelling, differs.
        /// </summary>
        public static RibbonButtonEX R2GarHorizalDataGet
        {
            get
            {
                lineBtn = new RibbonButtonEX("横断面数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1Ga1DataGet");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "横断面数据提取";
                toolTip.Content = "横断面数据提取";
                // The tooltip repeats the shared "R1Ga1DataGet" command, so this tooltip cannot be
                // told apart from R1Ga1DataGet's.
                toolTip.Command = "R1Ga1DataGet";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;

            }
        }

        /// <summary>
        /// This is a copy of R1Ga2DataGet, with command "R1Ga2DataGet", the same label and the same
        /// images. Both getters must change together.
        /// </summary>
        public static RibbonButtonEX R2Ga2DataGet
        {
            get
            {
                lineBtn = new RibbonButtonEX("纵断数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1Ga2DataGet");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "纵断数据提取";
                toolTip.Content = "纵断数据提取";
                // The R1 command under an R2 property follows the same pattern as the other R2
                // duplicates in this class.
                toolTip.Command = "R1Ga2DataGet";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// This is a copy of GalerryOutPutBdb, with the same label, the command "GalerryOutPutBdb"
        /// and the same images, rather than a command built from its own name.
        /// </summary>
        public static RibbonButtonEX R2Ga2OutPutBdb
        {
            get
            {
                lineBtn = new RibbonButtonEX("输出BDB", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "GalerryOutPutBdb");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "输出BDB";
                toolTip.Content = "输出BDB";
                // The tooltip repeats "GalerryOutPutBdb". That string now appears in four places
                // across two properties, all of which must stay identical.
                toolTip.Command = "GalerryOutPutBdb";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// 城市道路
        /// </summary>
        public static RibbonButtonEX R1CityRoad
        {
            // The command "R1CityRoad" matches the property name, and no other property uses this
            // label or command.
            get
            {
                // The label is used only by this button, so it is the one place to look when that
                // text must change on the ribbon.
                lineBtn = new RibbonButtonEX("城市道路提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1CityRoad");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "城市道路提取";
                toolTip.Content = "城市道路提取";
                toolTip.Command = "R1CityRoad";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;

            }
        }

        /// <summary>
        /// 公路工程
        /// </summary>
        public static RibbonButtonEX R1Highway
        {
            // The command "R1Highway" matches the property name and appears nowhere else in this
            // class.
            get
            {
                lineBtn = new RibbonButtonEX("公路工程提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1Highway");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "公路工程提取";
                toolTip.Content = "公路工程提取";
                // The tooltip's command must repeat the constructor's "R1Highway". Nothing links
                // the two strings except this manual copy.
                toolTip.Command = "R1Highway";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;

            }
        }

        /// <summary>
        /// 桥梁工程
        /// </summary>
        public static RibbonButtonEX R1BriagePlan
        {
            // This uses the shared plan-data label with its own command, "R1BriagePlan". That
            // command's spelling matches the property name.
            get
            {
                lineBtn = new RibbonButtonEX("平面数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1BriagePlan");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "平面数据提取";
                toolTip.Content = "平面数据提取";
                // Since the label is shared with five other buttons, this command string is the
                // only tooltip text that identifies this particular button.
                toolTip.Command = "R1BriagePlan";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// This uses the shared export label with command "R1BriageOutPutBdb", which no other
        /// property in this class uses.
        /// </summary>
        public static RibbonButtonEX R1BriageOutPutBdb
        {
            get
            {
                // The "Briage" spelling appears in the property name, in this command string and
                // in the tooltip below, and every copy has to change together.
                lineBtn = new RibbonButtonEX("输出BDB", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1BriageOutPutBdb");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "输出BDB";
                toolTip.Content = "输出BDB";
                toolTip.Command = "R1BriageOutPutBdb";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// 河道工程
        /// </summary>
        public static RibbonButtonEX R1RiverPlan
        {
            // This uses the shared plan-data label with command "R1RiverPlan", which is unique to
            // this property.
            get
            {
                lineBtn = new RibbonButtonEX("平面数据提取", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1RiverPlan");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "平面数据提取";
                toolTip.Content = "平面数据提取";
                // This is kept equal to the constructor argument above, so the expanded tooltip
                // shows the command this button was built with.
                toolTip.Command = "R1RiverPlan";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// This uses the shared export label with command "R1RiverOutPutBdb", which is unique to
        /// this property.
        /// </summary>
        public static RibbonButtonEX R1RiverOutPutBdb
        {
            get
            {
                lineBtn = new RibbonButtonEX("输出BDB", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1RiverOutPutBdb");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "输出BDB";
                toolTip.Content = "输出BDB";
                toolTip.Command = "R1RiverOutPutBdb";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                // The return gives the caller the river export button. Reading R1RiverPlan
                // afterwards replaces the shared field but not this reference.
                return lineBtn;

            }
        }

        /// <summary>
        /// 采集工程
        /// </summary>
        public static RibbonButtonEX RibbonCollectPipe
        {
            // This starts a group of seven collect buttons, whose commands follow the pattern
            // "cmdCollect" plus a suffix, rather than repeating the property name as most R1
            // properties do. For example, RibbonCollectPipe maps to "cmdCollectPipe".
            get
            {
                // Each label in this group is distinct from the labels elsewhere in the class, so
                // these buttons can be told apart by text alone.
                lineBtn = new RibbonButtonEX("提取市政管线", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "cmdCollectPipe");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "提取市政管线";
                toolTip.Content = "提取市政管线";
                // The "cmd" prefix has to appear in both the constructor argument and this tooltip
                // command, or the two will show different names.
                toolTip.Command = "cmdCollectPipe";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command is "cmdCollectFactory", formed from the property name by replacing the
        /// "Ribbon" prefix with "cmd".
        /// </summary>
        public static RibbonButtonEX RibbonCollectFactory
        {
            get
            {
                lineBtn = new RibbonButtonEX("提取厂站类工程", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "cmdCollectFactory");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "提取厂站类工程";
                toolTip.Content = "提取厂站类工程";
                // This repeats "cmdCollectFactory" and must be kept identical to the constructor
                // argument above.
                toolTip.Command = "cmdCollectFactory";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command is "cmdCollectGallery". Its spelling differs from the "Galerry" used by
        /// GalerryOutPutBdb, so a search for one spelling will miss the other.
        /// </summary>
        public static RibbonButtonEX RibbonCollectGallery
        {
            get
            {
                lineBtn = new RibbonButtonEX("提取管廊", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "cmdCollectGallery");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "提取管廊";
                toolTip.Content = "提取管廊";
                // The tooltip's command uses the same "Gallery" spelling as the constructor
                // argument.
                toolTip.Command = "cmdCollectGallery";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command is "cmdCollectRiver", following the same prefix rule as the rest of this
        /// group.
        /// </summary>
        public static RibbonButtonEX RibbonCollectRiver
        {
            get
            {
                lineBtn = new RibbonButtonEX("提取河道", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "cmdCollectRiver");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "提取河道";
                toolTip.Content = "提取河道";
                // This must stay equal to the constructor's "cmdCollectRiver" so the tooltip names
                // the button's own command.
                toolTip.Command = "cmdCollectRiver";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command is "cmdCollectRoad"; this is the only road-related command in the group.
        /// </summary>
        public static RibbonButtonEX RibbonCollectRoad
        {
            get
            {
                lineBtn = new RibbonButtonEX("提取道路", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "cmdCollectRoad");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "提取道路";
                toolTip.Content = "提取道路";
                // The tooltip repeats "cmdCollectRoad" exactly as passed to the constructor above.
                toolTip.Command = "cmdCollectRoad";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command is "cmdCollectBriage", which keeps the "Briage" spelling used by the bridge
        /// properties above.
        /// </summary>
        public static RibbonButtonEX RibbonCollectBriage
        {
            get
            {
                lineBtn = new RibbonButtonEX("提取桥梁", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "cmdCollectBriage");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "提取桥梁";
                toolTip.Content = "提取桥梁";
                // A spelling change to "Briage" in this group needs this tooltip command and the
                // constructor argument edited together.
                toolTip.Command = "cmdCollectBriage";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// The command is "cmdCollectRailway", the last of the seven collect buttons.
        /// </summary>
        public static RibbonButtonEX RibbonCollectRailway
        {
            get
            {
                lineBtn = new RibbonButtonEX("提取轨道交通", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "cmdCollectRailway");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "提取轨道交通";
                toolTip.Content = "提取轨道交通";
                // This repeats "cmdCollectRailway" and is the final copy of that string in this
                // class.
                toolTip.Command = "cmdCollectRailway";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// 导出类工程
        /// </summary>
        public static RibbonButtonEX OutPutBdb_RoadBase
        {
            // This is the only getter that uses "Images\szupload.PNG" instead of szpdf.PNG. The
            // new file name appears in SetImg, the BitmapImage Uri and ImgHoverFileName, so all
            // three must agree or the button, tooltip and hover images will come from different
            // files.
            get
            {
                lineBtn = new RibbonButtonEX("导出路基区间BDB", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "OutPutBdb_RoadBase");
                // A missing or misnamed szupload.PNG is confined to this button, because no other
                // getter references that file.
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szupload.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "导出路基区间BDB";
                toolTip.Content = "导出路基区间BDB";
                toolTip.Command = "OutPutBdb_RoadBase";
                toolTip.ExpandedContent = "";
                // The expanded tooltip image uses the same szupload.PNG file as SetImg. The Uri is
                // still absolute and depends on CurPaht.curPaht ending with a backslash.
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szupload.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                // The hover path also switches to szupload.PNG, in keeping with the other two
                // image references in this getter.
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szupload.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// 轨道交通行业
        /// </summary>
        public static RibbonButtonEX R1MainStation_1
        {
            // This starts a set of rail-transit buttons whose commands mostly equal their property
            // names, such as "R1MainStation_1". The "_1" suffix separates these from R1MainStation
            // and similar properties further down.
            get
            {
                // This label differs from R1MainStation's label, which describes a different
                // variant, so the two buttons can be told apart by text.
                lineBtn = new RibbonButtonEX("车站主体", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1MainStation_1");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "车站主体";
                toolTip.Content = "车站主体";
                toolTip.Command = "R1MainStation_1";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }


        /// <summary>
        /// The command is "R1Range_1". It is distinct from R1UnderRange and R1HighLevelRange, which
        /// have their own commands and labels.
        /// </summary>
        public static RibbonButtonEX R1Range_1
        {
            get
            {
                lineBtn = new RibbonButtonEX("轨交区间", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1Range_1");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "轨交区间";
                toolTip.Content = "轨交区间";
                // The tooltip's command must match "R1Range_1" exactly, including the underscore
                // suffix.
                toolTip.Command = "R1Range_1";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command is "R1Car_1". Its label is the same as R1CarBaseStation's, so only the
        /// command string separates these two buttons.
        /// </summary>
        public static RibbonButtonEX R1Car_1
        {
            get
            {
                lineBtn = new RibbonButtonEX("车辆基地", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1Car_1");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "车辆基地";
                toolTip.Content = "车辆基地";
                // This command string is the only tooltip field that differs from
                // R1CarBaseStation's tooltip, because title and content are identical.
                toolTip.Command = "R1Car_1";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1Attatch_1" keeps the "Attatch" spelling, which also appears in
        /// R1AttatchStation and R1RangeAttatch.
        /// </summary>
        public static RibbonButtonEX R1Attatch_1
        {
            get
            {
                lineBtn = new RibbonButtonEX("其他附属", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1Attatch_1");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "其他附属";
                toolTip.Content = "其他附属";
                // This must match the constructor's "R1Attatch_1". A spelling change here alone
                // would separate tooltip and button.
                toolTip.Command = "R1Attatch_1";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// The command "R1MainStation" has no suffix, unlike R1MainStation_1 above. Confusing the
        /// two properties would wire up a different command.
        /// </summary>
        public static RibbonButtonEX R1MainStation
        {
            get
            {
                lineBtn = new RibbonButtonEX("地下车站主体", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1MainStation");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "地下车站主体";
                toolTip.Content = "地下车站主体";
                // The tooltip repeats "R1MainStation" without a suffix, in line with the
                // constructor argument.
                toolTip.Command = "R1MainStation";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1AttatchStation" equals the property name and is unique in this class.
        /// </summary>
        public static RibbonButtonEX R1AttatchStation
        {
            get
            {
                lineBtn = new RibbonButtonEX("地下车站附属", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1AttatchStation");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "地下车站附属";
                toolTip.Content = "地下车站附属";
                // This is kept identical to the constructor's command string so the tooltip names
                // the right command.
                toolTip.Command = "R1AttatchStation";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1GroundStation" equals the property name. Its label is used by no other
        /// button.
        /// </summary>
        public static RibbonButtonEX R1GroundStation
        {
            get
            {
                lineBtn = new RibbonButtonEX("地面及高架车站", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1GroundStation");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "地面及高架车站";
                toolTip.Content = "地面及高架车站";
                // The tooltip's command repeats "R1GroundStation" from the constructor above.
                toolTip.Command = "R1GroundStation";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1RangeAttatch" equals the property name. It is separate from R1Range_1
        /// even though both names contain "Range".
        /// </summary>
        public static RibbonButtonEX R1RangeAttatch
        {
            get
            {
                lineBtn = new RibbonButtonEX("地下区间附属", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1RangeAttatch");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "地下区间附属";
                toolTip.Content = "地下区间附属";
                // This keeps the tooltip command in step with the constructor's "R1RangeAttatch".
                toolTip.Command = "R1RangeAttatch";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// The command "R1UnderRange" equals the property name and appears in no other getter.
        /// </summary>
        public static RibbonButtonEX R1UnderRange
        {
            get
            {
                lineBtn = new RibbonButtonEX("地下区间", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1UnderRange");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "地下区间";
                toolTip.Content = "地下区间";
                // This repeats "R1UnderRange" exactly, so the tooltip shows this button's command.
                toolTip.Command = "R1UnderRange";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1HighLevelRange" equals the property name and is unique in this class.
        /// </summary>
        public static RibbonButtonEX R1HighLevelRange
        {
            get
            {
                lineBtn = new RibbonButtonEX("高架区间", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1HighLevelRange");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "高架区间";
                toolTip.Content = "高架区间";
                // The tooltip copy of "R1HighLevelRange" must be edited whenever the constructor
                // argument is.
                toolTip.Command = "R1HighLevelRange";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command is "R1RoadRange", without the trailing "H" of the property name, while the
        /// paired R1RoadRangeV does carry its "V". A search for "R1RoadRangeH" will not find the
        /// command string.
        /// </summary>
        public static RibbonButtonEX R1RoadRangeH
        {
            get
            {
                // The command argument here drops the property's "H" suffix. The tooltip below
                // repeats that shorter form.
                lineBtn = new RibbonButtonEX("路基区间平面图", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1RoadRange");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "路基区间平面图";
                toolTip.Content = "路基区间平面图";
                // This must stay "R1RoadRange", the same as the constructor argument, rather than
                // the property name.
                toolTip.Command = "R1RoadRange";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1RoadRangeV" equals the property name, unlike its plan-view partner
        /// R1RoadRangeH.
        /// </summary>
        public static RibbonButtonEX R1RoadRangeV
        {
            get
            {
                lineBtn = new RibbonButtonEX("路基区间纵断面图", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1RoadRangeV");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "路基区间纵断面图";
                toolTip.Content = "路基区间纵断面图";
                // The tooltip repeats "R1RoadRangeV" as given to the constructor above.
                toolTip.Command = "R1RoadRangeV";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1CarBaseStation" equals the property name. Its label matches R1Car_1, so
        /// the two are distinguished only by command.
        /// </summary>
        public static RibbonButtonEX R1CarBaseStation
        {
            get
            {
                lineBtn = new RibbonButtonEX("车辆基地", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1CarBaseStation");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "车辆基地";
                toolTip.Content = "车辆基地";
                // This command string is the only visible difference between this tooltip and
                // R1Car_1's.
                toolTip.Command = "R1CarBaseStation";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1FormCollectRailSubAll" equals the property name, and its label is unique
        /// in this class.
        /// </summary>
        public static RibbonButtonEX R1FormCollectRailSubAll
        {
            get
            {
                lineBtn = new RibbonButtonEX("地下车站总图", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1FormCollectRailSubAll");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "地下车站总图";
                toolTip.Content = "地下车站总图";
                // The tooltip keeps the full "R1FormCollectRailSubAll" string, identical to the
                // constructor argument.
                toolTip.Command = "R1FormCollectRailSubAll";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1FormCollectRailSubV" equals the property name, following the same naming
        /// as R1FormCollectRailSubAll.
        /// </summary>
        public static RibbonButtonEX R1FormCollectRailSubV
        {
            get
            {
                lineBtn = new RibbonButtonEX("地下区间纵断", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1FormCollectRailSubV");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "地下区间纵断";
                toolTip.Content = "地下区间纵断";
                // This must match the constructor's "R1FormCollectRailSubV" so the tooltip and
                // button agree.
                toolTip.Command = "R1FormCollectRailSubV";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1RailWay_Zhanfang" equals the property name. It is one of three
        /// "R1RailWay_" commands, each with its own label.
        /// </summary>
        public static RibbonButtonEX R1RailWay_Zhanfang
        {
            get
            {
                lineBtn = new RibbonButtonEX("站房", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1RailWay_Zhanfang");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "站房";
                toolTip.Content = "站房";
                // The tooltip repeats "R1RailWay_Zhanfang" exactly, including the capitalisation
                // of "RailWay".
                toolTip.Command = "R1RailWay_Zhanfang";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "R1RailWay_Shengchan" equals the property name and is used by no other
        /// getter.
        /// </summary>
        public static RibbonButtonEX R1RailWay_Shengchan
        {
            get
            {
                lineBtn = new RibbonButtonEX("生产生活房屋", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1RailWay_Shengchan");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "生产生活房屋";
                toolTip.Content = "生产生活房屋";
                // This keeps the tooltip command in step with the constructor's
                // "R1RailWay_Shengchan".
                toolTip.Command = "R1RailWay_Shengchan";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }

        /// <summary>
        /// The command "R1RailWay_Changzhan" equals the property name; this is the third of the
        /// "R1RailWay_" commands.
        /// </summary>
        public static RibbonButtonEX R1RailWay_Changzhan
        {
            get
            {
                lineBtn = new RibbonButtonEX("场站场段", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "R1RailWay_Changzhan");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "场站场段";
                toolTip.Content = "场站场段";
                // The tooltip repeats "R1RailWay_Changzhan" as passed to the constructor above.
                toolTip.Command = "R1RailWay_Changzhan";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                return lineBtn;
            }
        }
        /// <summary>
        /// The command "OutPromiseFile" equals the property name and lacks the R1 prefix, like the
        /// collect group. It still uses the common szpdf.PNG image rather than the one used by
        /// OutPutBdb_RoadBase.
        /// </summary>
        public static RibbonButtonEX OutPromiseFile
        {
            get
            {
                lineBtn = new RibbonButtonEX("承诺书", Autodesk.Windows.RibbonItemSize.Large, Orientation.Vertical, "OutPromiseFile");
                lineBtn.SetImg(CurPaht.curPaht + @"Images\szpdf.PNG");
                #region 设置提示信息

                Autodesk.Windows.RibbonToolTip toolTip = new Autodesk.Windows.RibbonToolTip();
                toolTip.Title = "承诺书";
                toolTip.Content = "承诺书";
                // This must stay equal to the constructor's "OutPromiseFile" so the tooltip names
                // the button's command.
                toolTip.Command = "OutPromiseFile";
                toolTip.ExpandedContent = "";
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(CurPaht.curPaht + @"Images\szpdf.PNG", UriKind.Absolute));
                toolTip.ExpandedImage = bitmap;
                lineBtn.ToolTip = toolTip;

                #endregion
                lineBtn.ImgHoverFileName = CurPaht.curPaht + @"Images\szpdf.PNG";
                // This is the last getter in the class. Its return leaves the shared field
                // pointing at this button until another property is read.
                return lineBtn;
            }
        }

    }
}
