/*
 * None is zero, so an unset HierarchyEnum value reads as None.
 */
namespace ReportManager.Model.Examine
{
    /// <summary>
    /// 等级
    /// </summary>
    public enum HierarchyEnum
    {
        None=0,
        A,
        B, 
        C
    }
}
