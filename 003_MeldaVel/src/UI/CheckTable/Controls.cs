/*
 * WPF helpers: one draws cell borders over a Grid's existing children. The others walk the visual
 * tree up to the nearest ancestor of a type, or down to collect descendants of an exact type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Border = System.Windows.Controls.Border;
using Grid = System.Windows.Controls.Grid;
using UIElementCollection = System.Windows.Controls.UIElementCollection;

namespace RedactionManager.UI.CheckTable
{
    internal class Controls
    {
        private void DrawGrid(Grid grid)
        {
            object color = ColorConverter.ConvertFromString("#B2586697");
            if (color == null)
                return;

            double thickness = 1d;
            UIElementCollection children = grid.Children;
            // Count is taken before the loop so the borders added below are not themselves
            // visited.
            int count = children.Count;
            for (int i = 0; i < count; i++)
            {
                FrameworkElement element = children[i] as FrameworkElement;
                if (element == null)
                    continue;

                int row = Grid.GetRow(element);
                int column = Grid.GetColumn(element);
                int rowSpan = Grid.GetRowSpan(element);
                int columnSpan = Grid.GetColumnSpan(element);
                Border border = new Border { BorderBrush = new SolidColorBrush((Color)color) };
                bool lastRow = row + rowSpan == grid.RowDefinitions.Count;
                bool lastColumn = column + columnSpan == grid.ColumnDefinitions.Count;
                // Every border draws left and top; right is added only in the last column and
                // bottom only in the last row, so shared edges are drawn once. E.g. in a 3x3 grid,
                // a cell at row 2, column 0 has lastRow true (2+1 == 3) and gets left, top and
                // bottom.
                if (lastRow && lastColumn)
                    border.BorderThickness = new Thickness(thickness);
                else if (lastRow)
                    border.BorderThickness = new Thickness(thickness, thickness, 0d, thickness);
                else if (lastColumn)
                    border.BorderThickness = new Thickness(thickness, thickness, thickness, 0d);
                else
                    border.BorderThickness = new Thickness(thickness, thickness, 0d, 0d);
                Grid.SetRow(border, row);
                Grid.SetColumn(border, column);
                Grid.SetRowSpan(border, rowSpan);
                Grid.SetColumnSpan(border, columnSpan);
                grid.Children.Add(border);
            }
        }

        public static T FindParent<T>(DependencyObject i_dp) where T : DependencyObject
        {
            // Recurses up the parent chain and returns the closest ancestor that is a T, or null
            // once the root is passed.
            DependencyObject parent = VisualTreeHelper.GetParent(i_dp);
            if (parent != null)
            {
                if (parent is T)
                    return (T)parent;
                parent = FindParent<T>(parent);
                if (parent != null && parent is T)
                    return (T)parent;
            }
            return default(T);
        }

        public static List<T> GetChildObjects<T>(DependencyObject obj, Type typename) where T : FrameworkElement
        {
            List<T> children = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // Matches the exact runtime type, so subclasses of typename are skipped even
                // though they are T. Recursion continues below matched elements too, giving
                // depth-first order.
                if (child is T && child.GetType() == typename)
                    children.Add((T)child);
                children.AddRange(GetChildObjects<T>(child, typename));
            }
            return children;
        }
    }
}
