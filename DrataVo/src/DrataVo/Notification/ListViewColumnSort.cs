using System.ComponentModel;
using System.Windows.Controls;

namespace DrataVo.Notification
{
    /// <summary>
    /// Marks the sorted column of a list view: the clicked header shows an arrow for the sort
    /// direction and the other headers lose theirs. The caller reorders the items itself.
    /// </summary>
    public static class ListViewColumnSort
    {
        private const string AscendingGlyph = " \u25B2";
        private const string DescendingGlyph = " \u25BC";

        public static void ApplySort(ItemCollection items, string headerName, ListView listView, GridViewColumnHeader header, ListSortDirection direction)
        {
            GridView gridView = listView.View as GridView;
            if (gridView == null || header == null)
            {
                return;
            }
            foreach (GridViewColumn column in gridView.Columns)
            {
                GridViewColumnHeader columnHeader = column.Header as GridViewColumnHeader;
                if (columnHeader != null && columnHeader.Content is string)
                {
                    columnHeader.Content = ((string)columnHeader.Content).Replace(AscendingGlyph, string.Empty).Replace(DescendingGlyph, string.Empty);
                }
            }
            if (header.Content is string)
            {
                header.Content = (string)header.Content + (direction == ListSortDirection.Ascending ? AscendingGlyph : DescendingGlyph);
            }
        }
    }
}
