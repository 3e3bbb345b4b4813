/*
 * Renders rows of table data in an Android RecyclerView, where each row is a horizontal
 * LinearLayout with one cell per column. OnCreateViewHolder builds the cell views for each column
 * according to its kind: badge, image plus text, potential marks, percent bar, or plain text.
 * OnBindViewHolder later fills those same children by fixed position from the RowItem at the bound
 * index, so both methods must classify every column the same way in the same order. Column count,
 * per-column flags and screen density are set once in the constructor and shared by both methods.
 * Each holder forwards taps and long presses with an OnClick object carrying the bound row's first
 * text.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using BLM21.Renderer;
using Android.Views;
using BLM21.Control;
using Android.Graphics.Drawables;
using Xamarin.Forms.Platform.Android;

namespace BLM21.Droid
{
    public class RecyclerViewAdapter : RecyclerView.Adapter
    {
        private string PackageName { get; set; }
        public override int ItemCount
        {
            get
            {
                return Data.Count;
            }
        }
        public Action<object> OnClick { get; set; }
        public Action<object> OnLongClick { get; set; }
        /// <summary>
        /// Screen density factor read once in the constructor; multiplying a dp size by it gives
        /// pixels, e.g. 40 dp at density 2.0 is 80 px.
        /// </summary>
        private float DP { get; set; }
        private Xamarin.Forms.TextAlignment[] TextAlignments { get; set; }
        private int Columns { get; set; }
        private global::Android.Content.Context Context { get; set; }
        public List<RowItem> Data { get; set; }
        /// <summary>
        /// IsImage, IsBadge and IsPotential are per-column flags; a column flagged more than once
        /// takes the first match in the order badge, image, potential, in both builder and binder.
        /// </summary>
        private bool[] IsImage { get; set; }
        private bool[] IsBadge { get; set; }
        private bool[] IsPotential { get; set; }
        private bool IsShortPotential { get; set; }
        /// <summary>
        /// This is a single column index, not a flag; it applies only when that column is not a
        /// badge, image or potential column, and a value equal to no column index leaves every
        /// column to the other branches.
        /// </summary>
        private int PercentBar { get; set; }

        /// <summary>
        /// Every array passed here must have at least columns entries, since both
        /// OnCreateViewHolder and OnBindViewHolder index them by column.
        /// </summary>
        public RecyclerViewAdapter(global::Android.Content.Context context, List<RowItem> data, int columns, Xamarin.Forms.TextAlignment[] textAlignments, bool[] isImage, bool[] isBadge, int isPercentBar,bool[] isPotential,bool isShortPotential)
        {
            PackageName = context.PackageName;
            Context = context;
            Data = data;
            Columns = columns;
            TextAlignments = textAlignments;
            DP = context.Resources.DisplayMetrics.Density;
            IsImage = isImage;
            IsBadge = isBadge;
            IsPotential = isPotential;
            IsShortPotential = isShortPotential;
            PercentBar = isPercentBar;
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            RecyclerViewHolder h = holder as RecyclerViewHolder;
            // The holder's click handlers read this property at click time, so replacing it on
            // each bind makes a recycled row report the first text of the row it currently shows.
            h.OnClickIndex = new OnClick(Data[position].Text[0]);
            h.Layout.SetBackgroundColor(Data[position].BackgroundColor.ToAndroid());
            for (int i = 0; i < Columns; i++)
            {
                // Each branch reaches children by fixed positions and casts that must match what
                // OnCreateViewHolder built for this column; a mismatch makes the as casts yield
                // null.
                if (IsBadge[i])
                {
                    var textView = (h.Layout.GetChildAt(i) as global::Android.Widget.LinearLayout).GetChildAt(0) as global::Android.Widget.TextView;
                    textView.Text = Data[position].Text[i];
                    // With a coloured badge the text is white; with a transparent badge no fill is
                    // drawn, so the row's own text colour for this column is used instead.
                    var isTransparent = Xamarin.Forms.Color.Transparent == Data[position].Badges[i];
                    textView.SetTextColor(isTransparent ? Data[position].TextColor[i].ToAndroid() : global::Android.Graphics.Color.White);
                    // A Pink badge value clears the fill to transparent, while the text colour
                    // chosen above stays white because Pink is not Transparent.
                    if (Data[position].Badges[i] == Xamarin.Forms.Color.Pink)
                    {
                        (textView.Background as global::Android.Graphics.Drawables.GradientDrawable).SetColor((int)global::Android.Graphics.Color.Transparent);
                    }
                    else
                    {
                        (textView.Background as global::Android.Graphics.Drawables.GradientDrawable).SetColor((int)(Data[position].Badges[i].ToAndroid()));
                    }
                }
                else if (IsImage[i])
                {
                    var image = (h.Layout.GetChildAt(i) as global::Android.Widget.LinearLayout).GetChildAt(0) as global::Android.Widget.ImageView;
                    // Image sources are resolved per bind through GetImagePath, so a row may name
                    // either a full URI or a drawable name.
                    var path = GetImagePath(Data[position].Images[i]);
                    image.SetImageURI(path);
                    var textView = (h.Layout.GetChildAt(i) as global::Android.Widget.LinearLayout).GetChildAt(1) as global::Android.Widget.TextView;
                    textView.Text = Data[position].Text[i];
                    textView.SetTextColor(Data[position].TextColor[i].ToAndroid());
                    textView.SetTypeface(null, ToTypefaceStyle(Data[position].FontAttributesList[i]));
                }
                else if (IsPotential[i])
                {
                    var linearLayout = h.Layout.GetChildAt(i) as global::Android.Widget.LinearLayout;
                    int potentialCount;
                    // This count must equal the one used in OnCreateViewHolder, because
                    // GetChildAt(j) beyond the created marks returns null.
                    if (IsShortPotential)
                    {
                        potentialCount = 2;
                    }
                    else
                    {
                        potentialCount = 10;
                    }
                    for (int j = 0; j < potentialCount; j++)
                    {
                        var image = linearLayout.GetChildAt(j) as global::Android.Widget.ImageView;
                        // A null entry hides every mark in the column; otherwise mark j is tinted
                        // with Colors[j], so Colors needs at least potentialCount entries.
                        if (Data[position].Potentials[i] == null)
                        {
                            image.Visibility = ViewStates.Invisible;
                            continue;
                        }
                        image.SetColorFilter(Data[position].Potentials[i].Colors[j].ToAndroid());
                        image.Visibility = ViewStates.Visible;
                    }
                }
                else if(i == PercentBar)
                {
                    // Walks from the cell container to the grey track and then to the coloured
                    // fill inside it.
                    var progressbar = ((h.Layout.GetChildAt(i) as global::Android.Widget.LinearLayout).GetChildAt(0) as global::Android.Widget.LinearLayout).GetChildAt(0) as global::Android.Widget.LinearLayout;
                    // The track's WeightSum is 100, so a PercentBarValue of 25 fills a quarter of
                    // its width; fresh LayoutParams on each bind stop a recycled row from keeping
                    // the previous width.
                    progressbar.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(0, global::Android.Widget.LinearLayout.LayoutParams.MatchParent, (float)Data[position].PercentBarValue);
                    (progressbar.Background as global::Android.Graphics.Drawables.GradientDrawable).SetColor((int)(Data[position].PercentBarColor.ToAndroid()));
                }
                else
                {
                    // Plain text cells are the TextView itself at child i, with no wrapping
                    // layout.
                    var textView = h.Layout.GetChildAt(i) as global::Android.Widget.TextView;
                    textView.Text = Data[position].Text[i];
                    textView.SetTextColor(Data[position].TextColor[i].ToAndroid());
                    textView.SetTypeface(null, ToTypefaceStyle(Data[position].FontAttributesList[i]));
                }
            }
        }
        /// <summary>
        /// A source containing a slash is parsed as a URI unchanged; otherwise it is treated as a
        /// drawable name in this package.
        /// </summary>
        private global::Android.Net.Uri GetImagePath(string source)
        {
            var imagePath = "";
            if (source.Contains("/"))
            {
                return global::Android.Net.Uri.Parse(source);
            }
            else
            {
                imagePath = "android.resource://" + PackageName + "/" + GetResourceId(source.Replace(".png", ""), "drawable", PackageName); 
                return global::Android.Net.Uri.Parse(imagePath);
            }
        }
        /// <summary>
        /// Resources.GetIdentifier returns 0 when no resource matches, and any exception also
        /// yields 0, so a missing name produces a URI ending in /0.
        /// </summary>
        private int GetResourceId(string pVariableName, string pResourcename, string pPackageName)
        {
            try
            {
                return Context.Resources.GetIdentifier(pVariableName, pResourcename, pPackageName);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Start maps to left and Center to centre; End and any other value fall through to right,
        /// always vertically centred.
        /// </summary>
        private GravityFlags ToGravity(Xamarin.Forms.TextAlignment a)
        {
            if (a == Xamarin.Forms.TextAlignment.Start)
            {
                return GravityFlags.CenterVertical | GravityFlags.Left;
            }
            else if (a == Xamarin.Forms.TextAlignment.Center)
            {
                return GravityFlags.Center;
            }
            return GravityFlags.CenterVertical | GravityFlags.Right;
        }
        /// <summary>
        /// Only a value exactly equal to Bold becomes bold; Italic, or Bold combined with Italic,
        /// yields Normal.
        /// </summary>
        private global::Android.Graphics.TypefaceStyle ToTypefaceStyle(Xamarin.Forms.FontAttributes a)
        {
            if (a == Xamarin.Forms.FontAttributes.Bold)
            {
                return global::Android.Graphics.TypefaceStyle.Bold;
            }
            else
            {
                return global::Android.Graphics.TypefaceStyle.Normal;
            }
        }
        /// <summary>
        /// Builds one empty row whose children mirror the column layout that OnBindViewHolder
        /// expects; it runs only when RecyclerView needs a new holder.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            global::Android.Widget.LinearLayout tableview = new global::Android.Widget.LinearLayout(Context);
            tableview.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.WrapContent, global::Android.Widget.LinearLayout.LayoutParams.WrapContent);
            for (int i = 0; i < Columns; i++)
            {
                if (IsBadge[i])
                {
                    global::Android.Widget.LinearLayout badgeLayout = new global::Android.Widget.LinearLayout(Context);
                    // Widths come from Data[0] for every row so columns line up, which requires
                    // the first row to carry a Width entry for each column; cell height is fixed
                    // at 40 dp.
                    badgeLayout.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(Convert.ToInt32(Data[0].Width[i] * DP), Convert.ToInt32(40 * DP));
                    badgeLayout.SetGravity(GravityFlags.Center);

                    global::Android.Widget.TextView textview = new global::Android.Widget.TextView(Context);
                    textview.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 13);
                    textview.Gravity = ToGravity(TextAlignments[i]);
                    textview.SetTypeface(textview.Typeface, global::Android.Graphics.TypefaceStyle.Normal);
                    textview.SetPadding(ToDP(6), ToDP(3), ToDP(6), ToDP(3));
                    var shape = new GradientDrawable();
                    // The eight values are x and y radius pairs for the four corners, 8 dp each.
                    shape.SetCornerRadii(new float[] { ToDP(8), ToDP(8), ToDP(8), ToDP(8), ToDP(8), ToDP(8), ToDP(8), ToDP(8) });
                    textview.SetBackground(shape);

                    badgeLayout.AddView(textview);
                    tableview.AddView(badgeLayout);

                }
                else if (IsImage[i])
                {
                    global::Android.Widget.LinearLayout imageLayout = new global::Android.Widget.LinearLayout(Context);
                    imageLayout.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(Convert.ToInt32(Data[0].Width[i] * DP), Convert.ToInt32(40 * DP));
                    imageLayout.SetGravity(GravityFlags.CenterVertical);

                    //View image LayoutParameterを設定しないと子要素の大きさを超えて、子要素の像まで変わってしまう
                    global::Android.Widget.ImageView image = new global::Android.Widget.ImageView(Context);
                    // A fixed 15 by 15 dp size keeps the icon from sizing itself to its source
                    // image.
                    image.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(ToDP(15), ToDP(15));
                    imageLayout.AddView(image);

                    global::Android.Widget.TextView textview = new global::Android.Widget.TextView(Context);
                    textview.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 13);
                    // This left padding is 10 raw pixels and is not scaled by density like the
                    // other sizes.
                    textview.SetPadding(10, 0, 0, 0);
                    textview.Gravity = ToGravity(TextAlignments[i]);
                    textview.SetTypeface(textview.Typeface, global::Android.Graphics.TypefaceStyle.Normal);
                    imageLayout.AddView(textview);


                    tableview.AddView(imageLayout);
                }
                else if (IsPotential[i])
                {
                    global::Android.Widget.LinearLayout potentialLayout = new global::Android.Widget.LinearLayout(Context);
                    potentialLayout.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(Convert.ToInt32(Data[0].Width[i] * DP), Convert.ToInt32(40 * DP));
                    potentialLayout.SetGravity(GravityFlags.Center);
                    int potentialCount;
                    if (IsShortPotential)
                    {
                        potentialCount = 2;
                    }
                    else
                    {
                        potentialCount = 10;
                    }
                    for (int j = 0; j < potentialCount; j++)
                    {
                        global::Android.Widget.ImageView image = new global::Android.Widget.ImageView(Context);
                        // Even indices get the left mark and odd ones the right mark; with 2 or 10
                        // marks they always come in complete left and right pairs.
                        image.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(ToDP(7), ToDP(14));
                        if (j % 2 == 0)
                        {
                            image.SetImageDrawable(Context.Resources.GetDrawable(Resource.Drawable.mark_left));
                        }
                        else
                        {
                            image.SetImageDrawable(Context.Resources.GetDrawable(Resource.Drawable.mark_right));
                        }
                        potentialLayout.AddView(image);
                    }
                    tableview.AddView(potentialLayout);
                }
                else if(i == PercentBar)
                {
                    global::Android.Widget.LinearLayout percentbarContainer = new global::Android.Widget.LinearLayout(Context);
                    percentbarContainer.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(Convert.ToInt32(Data[0].Width[i] * DP), Convert.ToInt32(40 * DP));
                    percentbarContainer.SetGravity(GravityFlags.Center);
                    global::Android.Widget.LinearLayout percentbar = new global::Android.Widget.LinearLayout(Context);
                    global::Android.Widget.LinearLayout progressbar = new global::Android.Widget.LinearLayout(Context);
                    percentbar.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Widget.LinearLayout.LayoutParams.MatchParent, global::Android.Widget.LinearLayout.LayoutParams.WrapContent);
                    // WeightSum 100 lets the fill's weight act as a percentage of the track width.
                    percentbar.WeightSum = 100;
                    var shape = new GradientDrawable();
                    shape.SetCornerRadii(new float[] { ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4) });
                    shape.SetColor(Xamarin.Forms.Color.LightGray.ToAndroid());
                    percentbar.SetBackground(shape);
                    // The fill starts with weight 0 and stays empty until OnBindViewHolder assigns
                    // the row's value.
                    progressbar.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(0, global::Android.Widget.LinearLayout.LayoutParams.MatchParent, 0);
                    shape = new GradientDrawable();
                    shape.SetCornerRadii(new float[] { ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4) });
                    progressbar.SetBackground(shape);
                    // The tiny "." text gives the fill measurable content, so the wrap-content
                    // track gets a non-zero height.
                    global::Android.Widget.TextView dummy = new global::Android.Widget.TextView(Context);
                    dummy.Text = ".";
                    dummy.SetTextSize(global::Android.Util.ComplexUnitType.Px, 10);
                    progressbar.AddView(dummy);
                    percentbar.AddView(progressbar);
                    percentbarContainer.AddView(percentbar);
                    tableview.AddView(percentbarContainer);
                }
                else
                {
                    global::Android.Widget.TextView textview = new global::Android.Widget.TextView(Context);
                    textview.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 13);
                    textview.Gravity = ToGravity(TextAlignments[i]);
                    textview.SetTypeface(textview.Typeface, global::Android.Graphics.TypefaceStyle.Normal);
                    textview.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(Convert.ToInt32(Data[0].Width[i] * DP), Convert.ToInt32(40 * DP));
                    tableview.AddView(textview);
                }
            }
            // The holder captures the adapter's current OnClick and OnLongClick, so setting them
            // after holders exist does not affect those holders.
            RecyclerViewHolder holder = new RecyclerViewHolder(tableview, OnClick, OnLongClick);
            return holder;
        }

        /// <summary>
        /// Convert.ToInt32 rounds half to even, so 7 dp at density 1.5 (10.5) becomes 10 px.
        /// </summary>
        private int ToDP(int value)
        {
            return Convert.ToInt32(DP * value);
        }

    }
    /// <summary>
    /// Holds the row layout that OnBindViewHolder writes into, plus the payload passed to the click
    /// callbacks.
    /// </summary>
    public class RecyclerViewHolder : RecyclerView.ViewHolder
    {
        public global::Android.Widget.LinearLayout Layout { get; set; }
        public OnClick OnClickIndex { get; set; }
        public RecyclerViewHolder(global::Android.Views.View itemView, Action<object> click, Action<object> longClick)
            : base(itemView)
        {
            Layout = itemView as global::Android.Widget.LinearLayout;
            // Any existing listeners are cleared before the event handlers below are attached.
            itemView.SetOnClickListener(null);
            itemView.SetOnLongClickListener(null);
            if(click != null)
            {
                // The lambda reads OnClickIndex when the tap happens, not when the holder is
                // created, so it reflects the most recent bind.
                itemView.Click += (s, e) => click(OnClickIndex);
            }
            if (longClick != null)
            {
                // Long presses are wired only when a long-click action was supplied, and they
                // receive the same payload as taps.
                itemView.LongClick += (sender, e) => longClick(OnClickIndex);
            }
        }
    }
    /// <summary>
    /// Click payload sent to the adapter's callbacks, carrying the first text of the tapped row.
    /// </summary>
    public class OnClick : IOnClick
    {
        public string Text { get; set; }
        public OnClick(string text)
        {
            Text = text;
        }
    }
}
