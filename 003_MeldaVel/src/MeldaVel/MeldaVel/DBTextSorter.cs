/*
 * Sorts AutoCAD text entities into reading order by grouping them into rows by Y, ordering rows
 * top to bottom and each row left to right by X.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;


namespace MeldaVel;

/// <summary>
/// 圖面文字智能排序（Y 方向分行 + X 方向依序）
/// </summary>
public class DBTextSorter
{
    public List<DBText> Sort(List<DBText> listText, double yToleranceRatio = 0.5)
    {
        // Null yields a new empty list; a single item yields a copy.
        if (listText == null || listText.Count <= 1)
            return listText == null ? new List<DBText>() : listText.ToList();

        // Step 1: 依 Y（上→下）分群
        var groups = new List<List<DBText>>();

        foreach (var text in listText.OrderByDescending(t => t.Position.Y))
        {
            // The tolerance scales with each text's own height: height 2.5 with ratio 0.5 allows
            // 1.25.
            double tolerance = text.Height * yToleranceRatio;

            var group = groups.FirstOrDefault(g =>
            {
                double yRef = g.Max(t => t.Position.Y);
                // The text joins the first row whose top Y is close enough. With a row topped at
                // 100, a text at 99 joins it, and one at 98.5 starts a new row.
                return System.Math.Abs(text.Position.Y - yRef) <= tolerance;
            });

            if (group != null)
            {
                group.Add(text);
            }
            else
            {
                groups.Add(new List<DBText> { text });
            }
        }

        // Step 2: 每一行依 X 排序，最終結果
        return groups
            .OrderByDescending(g => g.Max(t => t.Position.Y))
            .SelectMany(g => g.OrderBy(t => t.Position.X))
            .ToList();
    }
}
