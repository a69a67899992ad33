/*
 * A ribbon button that shows text and an image and, through RibbonCommandHandler, issues the
 * command name given to its constructor; SetImg loads one picture and uses it for both image
 * sizes.
 */
using Autodesk.Windows;
using DeliverySaveRibbon;
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace RibbonLibrary.Controls
{
    /// <summary>
    /// 带图片的功能区按钮，点击时发送命令
    /// </summary>
    public class RibbonButtonEX : RibbonButton
    {
        /// <summary>
        /// 鼠标悬停时的图片
        /// </summary>
        public string ImgHoverFileName { get; set; }

        public RibbonButtonEX(string text, RibbonItemSize size, Orientation orient, string cmdName)
        {
            Text = text;
            ShowText = true;
            ShowImage = true;
            Size = size;
            Orientation = orient;
            // For example, cmdName "ABC" is stored as "ABC " so that the command runs without
            // further input.
            CommandParameter = cmdName + " ";// 空格结束命令
            CommandHandler = new RibbonCommandHandler();
        }

        /// <summary>
        /// 设置按钮图片
        /// </summary>
        public void SetImg(string imgPath)
        {
            // imgPath must be absolute, such as a file under the plug-in folder; a relative path
            // makes the Uri constructor throw UriFormatException.
            BitmapImage img = new BitmapImage(new Uri(imgPath, UriKind.Absolute));
            Image = img;
            LargeImage = img;
        }
    }
}
