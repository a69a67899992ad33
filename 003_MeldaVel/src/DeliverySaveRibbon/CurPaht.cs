/*
 * Gives the plug-in assembly's folder with a trailing backslash, computed once on first use.
 */
using System.IO;

namespace DeliverySaveRibbon
{
    /// <summary>
    /// 插件所在目录（以\结尾）
    /// </summary>
    public static class CurPaht
    {
        public static string curPaht = Path.GetDirectoryName(typeof(CurPaht).Assembly.Location) + @"\";
    }
}
