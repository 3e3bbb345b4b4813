/*
 * Keeps a grid of items that a game controller can move through, as rows with a cursor at X and Y,
 * plus an optional single secondary row with its own cursor, and moves the highlight in answer to
 * direction calls. Left and Right cycle the secondary row when one is set, and otherwise move
 * along the current grid row, skipping items that are not selectable. Up and Down wrap across
 * rows, step over empty ones and clamp the column. Each move clears GCSelected on the old item,
 * sets it on the new one and then scrolls either the ScrollView or a DataListView so the item can
 * be seen. AddListview fills the grid from DataListView row items, one per row, either replacing
 * everything (full list mode, with the header as the secondary row) or appending and tagging each
 * item with the index of its list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BLM21.Renderer;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace BLM21.Control
{

    public class GameControllerArray
    {
        /// <summary>
        /// Header row used by full list mode; while it is non-null, Left and Right cycle only this
        /// row and leave X alone. SecondaryGet and ClearSecondaryActive read it without a null
        /// check, so it must be set before they are called.
        /// </summary>
        List<IGameController> SecondaryGameControllers { get; set; }
        /// <summary>
        /// Rows of the grid, indexed [Y][X]; rows may differ in length and may be empty, and Up and
        /// Down step over empty rows.
        /// </summary>
        List<List<IGameController>> GameControllers { get; set; }
        /// <summary>
        /// Cursor column and row; Get and Get(x, y) return null when they point past the grid
        /// rather than throwing.
        /// </summary>
        public int X { get; private set; }
        public int Y { get; private set; }

        /// <summary>
        /// Cursor into the secondary row; it survives rebuilds and AddListview resets it to 0 only
        /// when it falls past the new header count.
        /// </summary>
        public int SecondaryX { get; private set; }

        /// <summary>
        /// Optional scroll container; when null, selection changes only flags and nothing is
        /// scrolled. Its Orientation decides which path ScrollViewScroll and
        /// SecondaryScrollViewScroll take.
        /// </summary>
        public ScrollView ScrollView { get; set; }
        public DataListView ListView { get; set; }
        public List<DataListView> ListViews { get; set; }

        /// <summary>
        /// Set by AddListview; when true, Select skips ScrollView scrolling and ScrollViewScroll
        /// scrolls ListView instead.
        /// </summary>
        bool FullListView { get; set; }

        /// <summary>
        /// Set by SetForceListViewScroll so the ListView scroll path runs without full list mode.
        /// </summary>
        bool ForceListViewScroll { get; set; }

        public GameControllerArray()
        {
            GameControllers = new List<List<IGameController>>();
            X = 0;
            Y = 0;
        }

        /// <summary>
        /// With validate, null entries are dropped from the row (in place), since the navigation
        /// reads every cell; without it the row goes in as given.
        /// </summary>
        public void AddRow(List<IGameController> list, bool validate = true)
        {
            if (validate)
                list?.RemoveAll(x => x == null);
            GameControllers.Add(list);
        }

        public void AddSecondaryRow(List<IGameController> list)
        {
            SecondaryGameControllers = list;
        }

        /// <summary>
        /// Inserts before the fromLast-th row counted from the end: with 5 rows, fromLast 0 appends
        /// at index 5 and fromLast 1 places the row at index 4, ahead of the current last row.
        /// Unlike AddRow, null entries are kept.
        /// </summary>
        public void InsertRowFromLast(List<IGameController> list, int fromLast)
        {
            GameControllers.Insert(RowCount() - fromLast, list);
        }

        public int RowCount()
        {
            return GameControllers.Count;
        }

        /// <summary>
        /// Replaces the row without dropping nulls and without changing X, Y or any GCSelected
        /// flag.
        /// </summary>
        public void SetRow(int y, List<IGameController> list)
        {
            GameControllers[y] = list;
        }

        public void ClearRows()
        {
            // Selection flags are cleared before the rows are dropped, so no item that leaves the
            // grid stays highlighted.
            ClearActive();
            GameControllers.Clear();
            ListViews?.Clear();
            X = 0;
            Y = 0;
        }

        public void RemoveRange(int index, int count)
        {
            GameControllers.RemoveRange(index, count);
        }

        /// <summary>
        /// Re-applies the highlight at the current X, Y without clearing any other cell first.
        /// </summary>
        public void SetActive()
        {
            Select(X, Y, true);
        }

        /// <summary>
        /// Selects column x of the current row.
        /// </summary>
        public void SetActive(int x)
        {
            SetActive(x, Y);
        }

        public void SetSecondaryActive(int x)
        {
            // Deselects the old header cell before moving, so only one cell in the secondary row
            // carries GCSelected.
            SecondarySelect(SecondaryX, false);
            SecondaryX = x;
            SecondarySelect(SecondaryX, true);
        }

        public void SetActive(int x, int y)
        {
            // Deselects the old cell, then clamps the target into range: with rows of lengths [3,
            // 1], SetActive(2, 5) moves y to 1 and x to 0. An empty target row leaves x as given,
            // and Select then finds nothing there.
            Select(X, Y, false);
            if (GameControllers.Count > 0)
            {
                if (y >= GameControllers.Count)
                {
                    y = GameControllers.Count - 1;
                }
                if (x >= GameControllers[y].Count && GameControllers[y].Count > 0)
                {
                    x = GameControllers[y].Count - 1;
                }
            }
            X = x;
            Y = y;
            Select(X, Y, true);
        }

        /// <summary>
        /// Clears GCSelected on every cell of every row; the cursor and the secondary row are left
        /// as they are.
        /// </summary>
        public void ClearActive()
        {
            for (var y = 0; y < GameControllers.Count; y++)
            {
                for (var x = 0; x < GameControllers[y].Count; x++)
                {
                    Select(x, y, false);
                }
            }
        }

        public void ClearSecondaryActive()
        {
            for(var x = 0; x < SecondaryGameControllers.Count; x++)
            {
                SecondarySelect(x, false);
            }
        }

        /// <summary>
        /// Compares by reference across the whole grid; every match calls SetActive, so when an
        /// item appears more than once, the last match in row order ends up selected.
        /// </summary>
        public void SetActive(IGameController gameController)
        {
            for (var y = 0; y < GameControllers.Count; y++)
            {
                for (var x = 0; x < GameControllers[y].Count; x++)
                {
                    if (GameControllers[y][x] == gameController)
                    {
                        SetActive(x, y);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless a controller is connected. When selecting with a ScrollView present
        /// and no full list view in use, it scrolls View items into sight; a GenericGameController
        /// without a view keeps its flag but is not scrolled to.
        /// </summary>
        void Select(int x, int y, bool select)
        {
            if (Controller.ControllerConnected)
            {
                var gc = Get(x, y);
                if (gc != null)
                {
                    gc.GCSelected = select;

                    if (select == true && ScrollView != null)
                    {
                        if (ListView == null || !FullListView)
                        {
                            if (gc is Xamarin.Forms.View)
                            {
                                if (gc.GetType() == typeof(GenericGameController))
                                {
                                    var ggc = (GenericGameController)gc;
                                    if (!ggc.HasView)
                                    {
                                        return;
                                    }
                                }
                                ScrollView.ScrollToAsync((Xamarin.Forms.View)gc, ScrollToPosition.MakeVisible, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Select, this does not check for a connected controller, and it casts the item to
        /// View for scrolling without a type check.
        /// </summary>
        void SecondarySelect(int x, bool select)
        {
            var gc = SecondaryGet(x);
            if (gc != null)
            {
                gc.GCSelected = select;
                if (select == true && ScrollView != null)
                {
                    ScrollView.ScrollToAsync((Xamarin.Forms.View)gc, ScrollToPosition.MakeVisible, true);
                }

            }
        }

        public IGameController Get(int x, int y)
        {
            if (y < GameControllers.Count && x < GameControllers[y].Count)
            {
                return GameControllers[y][x];
            }
            return null;
        }

        public IGameController SecondaryGet(int x)
        {
            if(x < SecondaryGameControllers.Count)
            {
                return SecondaryGameControllers[x];
            }
            return null;
        }

        public IGameController SecondaryGet()
        {
            return SecondaryGet(SecondaryX);
        }

        public IGameController Get()
        {
            if (Y < GameControllers.Count && X < GameControllers[Y].Count)
            {
                return GameControllers[Y][X];
            }
            return null;
        }

        /// <summary>
        /// With a secondary row set, cycles SecondaryX forward, wrapping from the last cell to 0,
        /// and leaves the grid alone; otherwise moves X right through the current row.
        /// </summary>
        public void Right()
        {
            if (this.SecondaryGameControllers != null)
            {
                if (SecondaryGameControllers.Count > 0)
                {
                    var x = SecondaryX;
                    this.SecondaryX++;
                    if (this.SecondaryX >= SecondaryGameControllers.Count)
                    {
                        this.SecondaryX = 0;
                    }
                    SecondaryGameControllers[x].GCSelected = false;
                    SecondaryGameControllers[SecondaryX].GCSelected = true;
                    SecondaryScrollViewScroll();
                }
            }
            else if (GameControllers.Count > 0)
            {
                var list = GameControllers[Y];
                // A row with nothing selectable, or no items, keeps the current X.
                if (list.Any(i => i.GCIsSelectable))
                {
                    var x = X;
                    // Wraps past the end: in a row of 3 with X at 2, X becomes 0.
                    this.X++;
                    if (this.X >= list.Count)
                    {
                        this.X = 0;
                    }

                    // A single-item row wraps back to the same X, so nothing changes.
                    if (X != x)
                    {
                        // Target cannot be selected, so clear the old item and step again from the
                        // new X.
                        if (!list[this.X].GCIsSelectable)
                        {
                            list[x].GCSelected = false;
                            // The Any check above ensures a selectable item exists, so the
                            // repeated steps stop once one is reached.
                            this.Right();
                            return;
                        }
                        list[x].GCSelected = false;
                        list[this.X].GCSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of Right: SecondaryX or X steps back, wrapping from 0 to the last cell; in a row
        /// of 4 with X at 0, X becomes 3.
        /// </summary>
        public void Left()
        {
            if (this.SecondaryGameControllers != null)
            {
                if (SecondaryGameControllers.Count > 0)
                {
                    var x = SecondaryX;
                    this.SecondaryX--;
                    if (SecondaryX < 0)
                    {
                        SecondaryX = Math.Max(0, SecondaryGameControllers.Count - 1);
                    }
                    SecondaryGameControllers[x].GCSelected = false;
                    SecondaryGameControllers[SecondaryX].GCSelected = true;
                    SecondaryScrollViewScroll();
                }
            }
            else if (GameControllers.Count > 0)
            {
                var list = GameControllers[Y];
                // A row with nothing selectable, or no items, keeps the current X.
                if (list.Any(i => i.GCIsSelectable))
                {
                    var x = X;
                    this.X--;
                    if (this.X < 0)
                    {
                        this.X = list.Count - 1;
                    }

                    if (X != x)
                    {
                        // Target cannot be selected, so clear the old item and step again from the
                        // new X.
                        if (!list[this.X].GCIsSelectable)
                        {
                            list[x].GCSelected = false;
                            this.Left();
                            return;
                        }
                        list[x].GCSelected = false;
                        list[this.X].GCSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the cursor up one row, wrapping from the top to the last row and skipping empty
        /// rows until it is back at the starting row; with three rows and Y at 0, Y becomes 2, or 1
        /// if row 2 is empty. g and k keep the starting position so the old cell can be deselected.
        /// </summary>
        public async void Up()
        {
            if (GameControllers.Count > 0)
            {
                int g = Y;
                int k = X;
                do
                {
                    Y--;
                    if (Y < 0)
                    {
                        Y = GameControllers.Count - 1;
                    }
                } while (GameControllers[Y].Count == 0 && Y != g);
                // Rows can be shorter than the previous one, so X is clamped to the new row's last
                // column; empty rows were stepped over above.
                if (X >= GameControllers[Y].Count)
                {
                    X = GameControllers[Y].Count - 1;
                }
                // If the landing cell cannot be selected, the highlight goes to the last
                // selectable item of the new row instead of the clamped column.
                if (!GameControllers[this.Y][this.X].GCIsSelectable)
                {
                    // When the cursor ended where it began, the flags are left unchanged.
                    if(Y != g || X != k)
                    {
                        GameControllers[g][k].GCSelected = false;
                        if (GameControllers[Y].Count(x => x.GCIsSelectable) > 0)
                        {
                            // IndexOf finds the first occurrence of that item, which is its column
                            // when the row holds it once.
                            this.X = GameControllers[Y].IndexOf(GameControllers[Y].Last(x => x.GCIsSelectable));
                            GameControllers[Y][X].GCSelected = true;
                            ScrollViewScroll();
                            return;
                        }
                        else if (GameControllers.Any(r => r.Any(i => i.GCIsSelectable)))
                        {
                            // The row holds nothing selectable, so keep stepping up while some
                            // row in the grid has a selectable item.
                            this.Up();
                            return;
                        }
                    }
                    return;
                }
                // Normal path: deselect the old cell, let Android refresh the list view that drew
                // it, then select and scroll to the new cell.
                GameControllers[g][k].GCSelected = false;
                AndroidRowItemUnselect(g, k);
                GameControllers[Y][X].GCSelected = true;
                ScrollViewScroll();
            }
        }

        /// <summary>
        /// Mirror of Up, with Y stepping forward and wrapping from the last row to 0. When the
        /// landing cell is not selectable, the starting cell is deselected before the position
        /// check, so it loses its flag even if the cursor did not move.
        /// </summary>
        public async void Down()
        {
            if (GameControllers.Count > 0)
            {
                int g = Y;
                int k = X;
                do
                {
                    Y++;
                    if (this.Y >= GameControllers.Count)
                    {
                        this.Y = 0;
                    }
                } while (GameControllers[Y].Count == 0 && Y != g);
                // Rows can be shorter than the previous one, so X is clamped to the new row's last
                // column; empty rows were stepped over above.
                if (this.X >= GameControllers[Y].Count)
                {
                    this.X = GameControllers[Y].Count - 1;
                }
                if (!GameControllers[this.Y][this.X].GCIsSelectable)
                {
                    GameControllers[g][k].GCSelected = false;
                    if (Y != g || X != k)
                    {
                        if (GameControllers[Y].Count(x => x.GCIsSelectable) > 0)
                        {
                            this.X = GameControllers[Y].IndexOf(GameControllers[Y].Last(x => x.GCIsSelectable));
                            GameControllers[Y][X].GCSelected = true;
                            ScrollViewScroll();
                            return;
                        }
                        else if (GameControllers.Any(r => r.Any(i => i.GCIsSelectable)))
                        {
                            // The row holds nothing selectable, so keep stepping down while
                            // some row in the grid has a selectable item.
                            this.Down();
                            return;
                        }
                    }
                    return;
                }
                GameControllers[g][k].GCSelected = false;
                AndroidRowItemUnselect(g, k);
                GameControllers[Y][X].GCSelected = true;
                ScrollViewScroll();
            }
        }

        /// <summary>
        /// Only on Android and only for RowItem cells: queues a main-thread refresh of the
        /// DataListView that holds the item, so the old row redraws without its highlight. The list
        /// is picked by the item's Meta index in a vertical ScrollView layout, or is the single
        /// ListView in full or forced list mode.
        /// </summary>
        void AndroidRowItemUnselect(int y, int x)
        {
            if (Device.RuntimePlatform == "Android" && GameControllers[y][x] is RowItem)
            {
                RowItem row = (RowItem)GameControllers[y][x];
                if (ScrollView != null && ScrollView.Orientation == ScrollOrientation.Vertical)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ListViews[row.Meta].Refresh();
                    });
                }
                else if (FullListView || ForceListViewScroll)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ListView.Refresh();
                    });
                }
            }
        }

        /// <summary>
        /// Scrolls a horizontal ScrollView so the current header cell is visible; other
        /// orientations are not scrolled.
        /// </summary>
        void SecondaryScrollViewScroll()
        {
            if (ScrollView != null && ScrollView.Orientation == ScrollOrientation.Horizontal) {
                ScrollView.ScrollToAsync((Element)SecondaryGet(SecondaryX), ScrollToPosition.MakeVisible, true);
            }
        }

        /// <summary>
        /// Scrolls so the current cell is visible. In a vertical ScrollView, a View cell is placed
        /// by offset arithmetic, and any other cell is treated as a RowItem whose list view is
        /// refreshed on Android and centered. Otherwise, in full or forced list mode, the ListView
        /// scrolls to the RowItem.
        /// </summary>
        async void ScrollViewScroll()
        {
            if (ScrollView != null && ScrollView.Orientation == ScrollOrientation.Vertical)
            {
                if (GameControllers[Y][X] is Xamarin.Forms.View)
                {
                    Xamarin.Forms.View view = (Xamarin.Forms.View)GameControllers[Y][X];
                    Xamarin.Forms.View parent = (Xamarin.Forms.View)view.Parent;
                    // Starts from the cell's Y relative to the ScrollView and adds the Y of each
                    // ancestor while that ancestor's parent is a View subclass, giving the cell's
                    // offset within the scrolled content.
                    double position = view.Y - ScrollView.Y;
                    while (parent != null && parent.Parent.GetType().IsSubclassOf(typeof(Xamarin.Forms.View)))
                    {
                        position += parent.Y;
                        parent = (Xamarin.Forms.View)parent.Parent;
                    }
                    double height = view.Height;
                    double scrollY = ScrollView.ScrollY;
                    double newY = 0;
                    // Keeps a 40-unit margin above: if the cell starts above the visible area, say
                    // scrollY 100 and position 60, the new offset is 20.
                    if (scrollY > position)
                    {
                        newY = position - 40;
                    }
                    else if (scrollY < position)
                    {
                        // Below the top, the bottom edge is used: with position 300, height 50 and
                        // a 200-high ScrollView at scrollY 250, 450 > 390 holds and the offset
                        // stays 250; at scrollY 100 it becomes 350 + 40 - 200 = 190.
                        position += height;
                        if (scrollY + ScrollView.Height > position + 40)
                        {
                            newY = scrollY;
                        }
                        else
                        {
                            newY = position + 40 - ScrollView.Height;
                        }
                    }
                    // Clamps at 0, so position 20 scrolls to 0 rather than -20.
                    newY = Math.Max(0, newY);
                    await ScrollView.ScrollToAsync(ScrollView.X, newY, true);
                } else
                {
                    RowItem row = (RowItem)GameControllers[Y][X];
                    if (Device.RuntimePlatform == "Android")
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ListViews[row.Meta].Refresh();
                        });
                    }
                    await ScrollView.ScrollToAsync(ListViews[row.Meta], ScrollToPosition.Center, true);
                }
            } else if (FullListView || ForceListViewScroll)
            {
                IGameController igc = Get();
                // Exact type check: only RowItem itself is scrolled to, not a subclass.
                if (igc.GetType() == typeof(RowItem))
                {
                    RowItem row = (RowItem)igc;
                    // On Android the refresh is queued on the main thread and the scroll uses
                    // ListView's default position; elsewhere the row is centered without
                    // animation.
                    if(Device.RuntimePlatform == "Android")
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ListView.Refresh();
                        });
                        ListView.ScrollTo(row);
                    }
                    else
                    {
                        ListView.ScrollTo(row, ScrollToPosition.Center, false);
                    }
                }
            }
        }

        public void AddListview(DataListView listview, bool fullListView = false)
        {
            // Ignores a null list or one with no items. In full mode the list becomes the grid's
            // only content; otherwise its rows are appended after the existing ones.
            if(listview != null && listview.Items.Count > 0) {
                FullListView = fullListView;
                if (fullListView)
                {
                    this.ListView = listview;
                    ClearActive();
                    ClearRows();
                    foreach (RowItem rowItem in listview.RowItems)
                    {
                        // Handlers wrap the row's first text value in a RowItemClick and pass it
                        // to the list's Press or LongPress callback, if one is set.
                        rowItem.OnClick = () => {
                            listview.Press?.Invoke(new RowItemClick(rowItem.Text[0]));
                        };
                        rowItem.OnLongClick = () => {
                            listview.LongPress?.Invoke(new RowItemClick(rowItem.Text[0]));
                        };
                        AddRow(new List<IGameController> { rowItem });
                    }

                    int i = 0;
                    List<IGameController> l = new List<IGameController>();
                    foreach(CustomLabel title in listview.Header)
                    {
                        // Header cells whose column width is 0 or less are left out of the
                        // secondary row; Header[i] is paired with Width[i].
                        if(listview.Width[i] > 0)
                        {
                            l.Add(listview.Header[i]);
                        }
                        i++;
                    }
                    this.AddSecondaryRow(l);
                    // Resets only when the new header has fewer cells, e.g. index 5 with 4 visible
                    // columns.
                    if (SecondaryX >= l.Count)
                    {
                        SecondaryX = 0;
                    }

                    // The first row and the header cell are highlighted only when a controller is
                    // connected; the header flags are cleared either way.
                    if (Controller.ControllerConnected)
                    {
                        SetActive(0, 0);
                    }
                    ClearSecondaryActive();
                    if (Controller.ControllerConnected)
                    {
                        SetSecondaryActive(SecondaryX);
                    }
                    // A filter on the list rebuilds the whole grid through this method in the same
                    // mode.
                    this.ListView.OnFilter = () => {
                        AddListview(listview, fullListView);
                    };
                    return;
                }
                if(this.ListViews == null)
                {
                    this.ListViews = new List<DataListView>();
                }
                ListViews.Add(listview);
                foreach (RowItem rowItem in listview.RowItems)
                {
                    rowItem.OnClick = () => {
                        listview.Press?.Invoke(new RowItemClick(rowItem.Text[0]));
                    };
                    rowItem.OnLongClick = () => {
                        listview.LongPress?.Invoke(new RowItemClick(rowItem.Text[0]));
                    };
                    rowItem.Meta = ListViews.Count - 1;
                    //we need to know which listview owns the row item, so add the list views index to the meta value
                    AddRow(new List<IGameController> { rowItem });
                }
            }
        }

        /// <summary>
        /// Makes ScrollViewScroll and AndroidRowItemUnselect use this list view when the ScrollView
        /// is not vertical, without switching to full list mode; nothing in this class clears the
        /// flag again.
        /// </summary>
        public void SetForceListViewScroll(DataListView listview)
        {
            ForceListViewScroll = true;
            ListView = listview;
        }
    }
}
