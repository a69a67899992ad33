/*
 * Titel is zero, so an unset MenuTypeEnum value reads as Titel.
 */
namespace ReportManager.Model.Menu
{
    /// <summary>
    /// 菜单类型
    /// </summary>
    public enum MenuTypeEnum
    {
        Titel = 0,
        Ribbon,
        Float,
    }
}
