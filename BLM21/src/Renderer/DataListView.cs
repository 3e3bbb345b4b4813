using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using BLM21.Control;
using BLM21.Enumerable;
using BLM21.Notifications;
using LegacyCore.Model;
using LegacyCore.Utils;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// The data grid: a header row of CustomLabel above a list of RowItem rows, both inside one
    /// horizontal ScrollView so the header and its columns scroll sideways together.
    /// Configure it (Width, TextAlignment, colours, images, badges, potentials, ids...), then call
    /// Build. Column 0 usually holds the row key as text (often hidden with a width of 0): Press and
    /// LongPress receive it as an IOnClick, and GetId maps it back to the id set with SetId.
    /// </summary>
    public class DataListView : ContentView
    {
        #region Configuration, read by Build

        /// <summary>
        /// One width per column; 0 hides the column.
        /// </summary>
        public new int[] Width { get; set; }

        public TextAlignment[] TextAlignment { get; set; }

        /// <summary>
        /// Per row, one text colour per column; by default every cell uses the theme's text colour.
        /// </summary>
        public List<Color[]> TextColor { get; set; }

        /// <summary>
        /// Per row, one font attribute per column; by default none.
        /// </summary>
        public List<FontAttributes[]> FontAttributes { get; set; }

        public Color HeaderBackgroundColor { get; set; }

        public Color HeaderTextColor { get; set; }

        /// <summary>
        /// The background of a selected row.
        /// </summary>
        public Color SelectedBackgroundColor { get; set; }

        /// <summary>
        /// Per row, the background when not selected; by default rows alternate between the row
        /// colour and the alternate row colour.
        /// </summary>
        public List<Color> UnselectedBackgroundColor { get; set; }

        public LayoutOptions ListViewVerticalOptions
        {
            get
            {
                return ListView.VerticalOptions;
            }
            set
            {
                ListView.VerticalOptions = value;
            }
        }

        private string[] Titles { get; set; }
        private Color RowColor { get; set; }
        private Color AlternateRowColor { get; set; }
        private List<string[]> Images { get; set; }
        private List<Color[]> Badges { get; set; }
        private List<Color[]> BadgesText { get; set; }
        private List<PotentialView[]> Potentials { get; set; }
        private int PercentBar { get; set; } = -1;
        private List<string> Informations { get; set; }

        #endregion

        #region Rows

        /// <summary>
        /// Every row, in the order given to the constructor. Row i is Data[i] and has Row == i.
        /// </summary>
        public List<RowItem> Data { get; }

        /// <summary>
        /// The rows that pass the filter, in the order given to the constructor, so they stay
        /// parallel to Ids while no filter is set. A caller may remove rows; Refresh shows the
        /// change. Select, UnSelect, AddSelect and ScrollTo(int) take an index into this list.
        /// </summary>
        public List<RowItem> RowItems { get; private set; }

        /// <summary>
        /// The rows on screen: RowItems in the active order.
        /// </summary>
        public ObservableCollection<RowItem> Items { get; private set; }

        /// <summary>
        /// The ids given to SetId, one per row.
        /// </summary>
        public List<int> Ids { get; private set; }

        #endregion

        /// <summary>
        /// The header labels, one per column (hidden for a width of 0); empty without a header.
        /// </summary>
        public List<CustomLabel> Header { get; }

        /// <summary>
        /// The horizontal scroll holding the header and the rows.
        /// </summary>
        public ScrollView ScrollView { get; }

        /// <summary>
        /// Tap and long press on a row. The argument is an IOnClick whose Text is the row's first
        /// column.
        /// </summary>
        public Action<object> Press { get; set; }

        public Action<object> LongPress { get; set; }

        /// <summary>
        /// Runs after FilterBy has changed RowItems.
        /// </summary>
        public Action OnFilter { get; set; }

        /// <summary>
        /// The filter last given to FilterBy, or null.
        /// </summary>
        public Func<RowItem, bool> ActiveFilter { get; private set; }

        /// <summary>
        /// The sort kind and column last applied, or null; with ActiveOrderDescending it can be
        /// given back to OrderBy to sort a new list the same way.
        /// </summary>
        public Tuple<Order, int> ActiveOrder { get; private set; }

        public bool ActiveOrderDescending { get; private set; }

        private CustomListView ListView { get; }
        private StackLayout HeaderLayout { get; }

        /// <summary>
        /// header may be null for a list without header; rows alternate between rowColor and
        /// alternateRowColor.
        /// </summary>
        public DataListView(List<string[]> rows, string[] header, Color rowColor, Color alternateRowColor, ListViewCachingStrategy strategy = ListViewCachingStrategy.RetainElement)
        {
            Titles = header;
            RowColor = rowColor;
            AlternateRowColor = alternateRowColor;
            HeaderBackgroundColor = Controller.Theme.ItemColor;
            HeaderTextColor = Controller.Theme.MainTextColor;
            SelectedBackgroundColor = Controller.Theme.DrawerSelectedColor;

            Data = rows.Select((text, row) => new RowItem(row, text, null)).ToList();
            RowItems = Data.ToList();
            Items = new ObservableCollection<RowItem>(RowItems);
            Ids = new List<int>();
            Header = new List<CustomLabel>();

            HeaderLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            ListView = new CustomListView(strategy)
            {
                RowHeight = 40,
                HasUnevenRows = false,
                SeparatorVisibility = SeparatorVisibility.None,
                SelectionMode = ListViewSelectionMode.None,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start
            };
            ScrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Content = new StackLayout { Spacing = 0, Children = { HeaderLayout, ListView } }
            };
            Content = ScrollView;
            LayoutFactory.SetLongPress(HeaderLayout, ShowInformations);
        }

        #region Configuration methods

        /// <summary>
        /// Per row, one image name per column ("" for none). A column with an image in any row
        /// shows it, before its text when the column has text.
        /// </summary>
        public void AddImages(List<string[]> images) => Images = images;

        /// <summary>
        /// Per row, one badge colour per column. Pink means no badge; a column with a badge in any
        /// row is drawn as badges, Transparent ones in the row's text colour.
        /// </summary>
        public void AddBadge(List<Color[]> badges) => Badges = badges;

        /// <summary>
        /// Per row, the badge text colours; by default white, or the text colour on a Transparent
        /// badge.
        /// </summary>
        public void AddBadgeTextColor(List<Color[]> colors) => BadgesText = colors;

        /// <summary>
        /// Per row, one potential per column (null for none).
        /// </summary>
        public void AddPotential(List<PotentialView[]> potentials) => Potentials = potentials;

        /// <summary>
        /// The column's number, out of 100, is drawn as a bar.
        /// </summary>
        public void AddPercentBar(int column) => PercentBar = column;

        public void SetId(List<int> ids) => Ids = ids;

        /// <summary>
        /// What each column shows, in words; a long press on the header lists them.
        /// </summary>
        public void SetInformations(List<string> informations) => Informations = informations;

        public void SetInformations(string[] informations) => Informations = informations.ToList();

        public void SetBackgroundColor(List<Color> colors) => UnselectedBackgroundColor = colors;

        public void SetIsBounceEnabled(bool enabled) => ListView.IsBounceEnabled = enabled;

        public void SetVerticalOptions(LayoutOptions options)
        {
            ScrollView.VerticalOptions = options;
            ScrollView.Content.VerticalOptions = options;
            ListView.VerticalOptions = options;
        }

        #endregion

        /// <summary>
        /// Makes the header and the rows from the configuration. Header clicks are added after it.
        /// </summary>
        public void Build()
        {
            // A width list longer than the rows (a page giving one width too many) is cut to
            // the columns the rows fill with texts, images or potentials: the extra width has no
            // column to size. A row with fewer texts (a draft board's drafted rows) shows the
            // columns it lacks empty.
            int columns = Data.Select(x => x.Text.Length).Concat(Images?.Select(x => x.Length) ?? new int[0])
                .Concat(Potentials?.Select(x => x.Length) ?? new int[0]).DefaultIfEmpty(Width.Length).Max();
            if (columns < Width.Length)
                Width = Width.Take(columns).ToArray();
            foreach (RowItem item in Data.Where(x => x.Text.Length < Width.Length))
                item.Text = item.Text.Concat(System.Linq.Enumerable.Repeat("", Width.Length - item.Text.Length)).ToArray();
            int count = Width.Length;
            var template = new ResponsiveDataTemplate(count)
            {
                IsImage = new bool[count],
                IsText = new bool[count],
                IsBadge = new bool[count],
                IsPotential = new bool[count],
                PercentBar = PercentBar,
                // Forwarded, so handlers set after Build are the ones called.
                Press = o => Press?.Invoke(o),
                LongPress = o => LongPress?.Invoke(o)
            };
            for (int a = 0; a < count; a++)
            {
                if (TextAlignment != null && a < TextAlignment.Length)
                    template.TextAlignments[a] = TextAlignment[a];
                template.IsImage[a] = Images != null && Images.Any(x => !string.IsNullOrEmpty(x[a]));
                template.IsText[a] = Data.Any(x => !string.IsNullOrWhiteSpace(x.Text[a]));
                template.IsBadge[a] = Badges != null && Badges.Any(x => x[a] != Color.Pink);
                template.IsPotential[a] = Potentials != null && Potentials.Any(x => x[a] != null);
            }

            foreach (RowItem item in Data)
            {
                int row = item.Row;
                item.Width = Width;
                Color[] textColor = TextColor?[row] ?? System.Linq.Enumerable.Repeat(Controller.Theme.MainTextColor, count).ToArray();
                item.FontAttributes = FontAttributes?[row] ?? new FontAttributes[count];
                // A page may give images or badges for none of its rows (an empty list).
                item.Images = row < Images?.Count ? Images[row] : null;
                if (row < Badges?.Count)
                    item.SetBadgeColor(Badges[row], BadgesText?[row] ?? Badges[row].Select((c, a) => c == Color.Transparent ? textColor[a] : Color.White).ToArray());
                if (Potentials != null)
                    item.SetPotential(Potentials[row], template.IsPotential);
                if (PercentBar >= 0)
                {
                    // The template draws the fill in layout units, as a share of the column width.
                    item.PercentBarValue = (int)(Width[PercentBar] * Math.Max(0, Math.Min(100, ToNumber(item.Text[PercentBar]))) / 100);
                    item.PercentBarColor = Controller.GetPrimaryColor(SportLeague.Instance.ActiveTeam);
                }
                item.SetColors(UnselectedBackgroundColor?[row] ?? (row % 2 == 0 ? RowColor : AlternateRowColor), SelectedBackgroundColor, textColor, textColor);
            }

            BuildHeader();
            ListView.WidthRequest = Width.Sum();
            ListView.ItemTemplate = template.Build();
            Refresh();
        }

        private void BuildHeader()
        {
            HeaderLayout.Children.Clear();
            Header.Clear();
            HeaderLayout.IsVisible = Titles != null;
            if (Titles == null)
                return;

            HeaderLayout.BackgroundColor = HeaderBackgroundColor;
            for (int a = 0; a < Width.Length; a++)
            {
                var label = new CustomLabel
                {
                    Text = a < Titles.Length ? Titles[a] : "",
                    WidthRequest = Width[a],
                    IsVisible = Width[a] > 0,
                    HorizontalTextAlignment = TextAlignment != null && a < TextAlignment.Length ? TextAlignment[a] : Xamarin.Forms.TextAlignment.Center,
                    VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                    TextColor = HeaderTextColor,
                    FontAttributes = Xamarin.Forms.FontAttributes.Bold,
                    FontSize = Controller.Theme.TextSize,
                    Padding = new Thickness(0, 7)
                };
                Header.Add(label);
                HeaderLayout.Children.Add(label);
            }
        }

        /// <summary>
        /// Lists each visible column's title with what it shows.
        /// </summary>
        private void ShowInformations()
        {
            if (Informations == null)
                return;
            var lines = new List<string>();
            for (int a = 0; a < Math.Min(Titles.Length, Informations.Count); a++)
            {
                if (Width[a] > 0 && !string.IsNullOrWhiteSpace(Titles[a]) && !string.IsNullOrWhiteSpace(Informations[a]))
                    lines.Add(Titles[a].Trim() + ": " + Informations[a]);
            }
            PopupNavigation.Instance.PushAsync(new Alert(null, "Columns", string.Join("\n", lines), null, false, true), true);
        }

        /// <summary>
        /// The header label of that column runs the action when clicked.
        /// </summary>
        public void AddHeaderClick(Action onClick, int column)
        {
            if (column < Header.Count)
                Header[column].OnClick = onClick;
        }

        /// <summary>
        /// Shows RowItems again, in the active order: after rows were removed, or after their
        /// colours were changed without notification (RowItem.SetColors).
        /// </summary>
        public void Refresh()
        {
            IEnumerable<RowItem> rows = RowItems;
            if (ActiveOrder != null)
            {
                Order order = ActiveOrder.Item1;
                int column = ActiveOrder.Item2;
                // LINQ sorts are stable, so equal keys keep their row order.
                rows = ActiveOrderDescending ? rows.OrderByDescending(x => SortKey(x, order, column)) : rows.OrderBy(x => SortKey(x, order, column));
            }
            Items = new ObservableCollection<RowItem>(rows);
            // A new source makes the list draw every cell again.
            ListView.ItemsSource = Items;
        }

        #region Sort and filter

        /// <summary>
        /// Sorts on the column as the kind says (number, name, money...). The first click shows
        /// numbers highest first and texts from A; clicking the same column again turns the order
        /// round.
        /// </summary>
        public void OrderBy(Order order, int column)
        {
            bool descending;
            if (ActiveOrder != null && ActiveOrder.Item1 == order && ActiveOrder.Item2 == column)
                descending = !ActiveOrderDescending;
            else
                descending = order != Order.Text && order != Order.ShortName && order != Order.Letter && order != Order.DraftTier;
            OrderBy(Tuple.Create(order, column), descending);
        }

        /// <summary>
        /// Sorts on the column from the highest value (or from Z) down.
        /// </summary>
        public void OrderByDescending(Order order, int column) => OrderBy(Tuple.Create(order, column), true);

        /// <summary>
        /// Applies a saved ActiveOrder and ActiveOrderDescending.
        /// </summary>
        public void OrderBy(Tuple<Order, int> order, bool descending)
        {
            ActiveOrder = order;
            ActiveOrderDescending = descending;
            Refresh();
        }

        /// <summary>
        /// Keeps the rows for which the filter is true; null shows every row again. The active
        /// order stays.
        /// </summary>
        public void FilterBy(Func<RowItem, bool> filter)
        {
            ActiveFilter = filter;
            RowItems = filter == null ? Data.ToList() : Data.Where(filter).ToList();
            // Default stripes follow the rows now shown; colours given per row stay with their row.
            if (UnselectedBackgroundColor == null)
            {
                for (int i = 0; i < RowItems.Count; i++)
                {
                    RowItem item = RowItems[i];
                    item.SetColors(i % 2 == 0 ? RowColor : AlternateRowColor, item.SelectedBackgroundColor, item.UnselectedTextColor, item.SelectedTextColor);
                }
            }
            Refresh();
            OnFilter?.Invoke();
        }

        /// <summary>
        /// The value a cell is sorted by. Empty or unreadable numbers sort below every number.
        /// </summary>
        private static IComparable SortKey(RowItem item, Order order, int column)
        {
            string text = (item.Text[column] ?? "").Trim();
            switch (order)
            {
                case Order.Number:
                case Order.Float:
                case Order.Percent:
                case Order.PlusMinus:
                    return ToNumber(text);
                case Order.Salary:
                    return ToMoney(text);
                case Order.SalaryYear:
                    // "3x$1.50M": the salary first, then the years.
                    int x = text.IndexOf('x');
                    double years = x > 0 ? ToNumber(text.Substring(0, x)) : 0;
                    return x > 0 ? ToMoney(text.Substring(x + 1)) * 100 + years : double.MinValue;
                case Order.Potential:
                    return item.Potentials?[column]?.PotentialValue ?? int.MinValue;
                case Order.DraftTier:
                    return System.Enum.TryParse(text, out DraftClass draftClass) ? (int)draftClass : int.MaxValue;
                case Order.TeamStatus:
                    return System.Enum.TryParse(text, out Status status) ? (int)status : int.MinValue;
                case Order.ShortName:
                    // "J. Smith" sorts as "Smith J. Smith": by last name, then by the whole name.
                    int dot = text.IndexOf(". ");
                    return (dot >= 0 ? text.Substring(dot + 2) + " " : "") + text;
                default:
                    return text;
            }
        }

        /// <summary>
        /// The number at the start of a text: "+5" gives 5, "45.5%" gives 45.5, "60-70" gives 60.
        /// </summary>
        private static double ToNumber(string text)
        {
            text = (text ?? "").Trim().Replace(',', '.');
            int end = 0;
            while (end < text.Length && (char.IsDigit(text[end]) || text[end] == '.' || (end == 0 && (text[end] == '-' || text[end] == '+'))))
                end++;
            return double.TryParse(text.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : double.MinValue;
        }

        /// <summary>
        /// Money as written by Conv.ToString: "$12.50M", "$750K", "-$1.20M".
        /// </summary>
        private static double ToMoney(string text)
        {
            bool negative = text.StartsWith("-");
            text = text.Replace("-", "").Replace("$", "").Trim();
            double factor = text.EndsWith("M") ? 1000000 : text.EndsWith("K") ? 1000 : 1;
            double value = ToNumber(text.TrimEnd('M', 'K'));
            if (value == double.MinValue)
                return value;
            return (negative ? -value : value) * factor;
        }

        #endregion

        #region Rows by index

        /// <summary>
        /// The id given with SetId for that row.
        /// </summary>
        public int GetId(int row) => Ids[row];

        /// <summary>
        /// The row of an id, or -1.
        /// </summary>
        public int GetRow(int id) => Ids.IndexOf(id);

        /// <summary>
        /// Selects the row, or unselects it when it is selected.
        /// </summary>
        public void Select(int row) => RowItems[row].Select();

        /// <summary>
        /// As Select(int), with a short pause before the colours change when delay is true.
        /// </summary>
        public void Select(int row, bool delay) => RowItems[row].Select(delay);

        /// <summary>
        /// Selects the row, keeping the other selections; -1 does nothing.
        /// </summary>
        public void AddSelect(int row)
        {
            if (row >= 0 && row < RowItems.Count)
                RowItems[row].Select(false, true);
        }

        public void UnSelect(int row)
        {
            if (row >= 0 && row < RowItems.Count)
                RowItems[row].Select(false, false);
        }

        public void ScrollTo(int row) => ScrollTo(RowItems[Math.Max(0, Math.Min(row, RowItems.Count - 1))]);

        public void ScrollTo(RowItem item) => ScrollTo(item, ScrollToPosition.MakeVisible, false);

        public void ScrollTo(RowItem item, ScrollToPosition position, bool animated) => ListView.ScrollTo(item, position, animated);

        #endregion
    }
}
