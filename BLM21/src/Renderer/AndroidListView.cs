using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// A data grid drawn natively on Android by CustomListViewRenderer: the header labels above a
    /// RecyclerView of RowItem rows, both in one horizontal scroll. The renderer reads everything
    /// once, when the native view is made; later rows and scroll positions are handed over through
    /// OnUpdate and OnScrollTo, which the renderer sets.
    /// </summary>
    public class AndroidListView : Xamarin.Forms.View
    {
        /// <summary>
        /// Its first child is a StackLayout holding one Label per column; the header background is
        /// this layout's BackgroundColor. Without children no header is drawn.
        /// </summary>
        public StackLayout Header { get; set; } = new StackLayout();

        /// <summary>
        /// Indexed by the label's position in the header, so it needs an entry for every position
        /// that holds a label; a null entry does nothing.
        /// </summary>
        public List<Action> HeaderClick { get; set; } = new List<Action>();

        public Action HeaderLongClick { get; set; }

        /// <summary>
        /// All rows. The widths of the columns are taken from the first row.
        /// </summary>
        public List<RowItem> Items { get; set; } = new List<RowItem>();

        /// <summary>
        /// Rows left by a filter applied before the native view was made; null shows Items.
        /// </summary>
        public List<RowItem> PostBuildFilterItems { get; set; }

        /// <summary>
        /// Whether the rows take part in nested scrolling.
        /// </summary>
        public bool ScrollEnabled { get; set; } = true;

        public int Columns { get; set; }

        public TextAlignment[] TextAlignment { get; set; }

        public bool[] IsImage { get; set; }

        public bool[] IsBadge { get; set; }

        /// <summary>
        /// The column drawn as a percent bar, or -1 for none.
        /// </summary>
        public int IsPercentBar { get; set; } = -1;

        public bool[] IsPotential { get; set; }

        /// <summary>
        /// Potential columns show two marks instead of ten.
        /// </summary>
        public bool IsShortPotential { get; set; }

        /// <summary>
        /// Tap and long press on a row; the argument is an IOnClick carrying the row's first text.
        /// </summary>
        public Action<object> OnClick { get; set; }

        public Action<object> OnLongClick { get; set; }

        /// <summary>
        /// Set by the renderer: shows a new list of rows.
        /// </summary>
        public Action<List<RowItem>> OnUpdate { get; set; }

        /// <summary>
        /// Set by the renderer: scrolls to a row position (negative means the first row).
        /// </summary>
        public Action<int> OnScrollTo { get; set; }
    }
}
