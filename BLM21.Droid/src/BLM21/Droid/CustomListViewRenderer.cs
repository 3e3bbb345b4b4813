/*
 * Renders an AndroidListView as a native table. A HorizontalScrollView wraps a vertical layout
 * that holds an optional header row, built from the element's Header labels, above a
 * RelativeLayout containing a RecyclerView fed by RecyclerViewAdapter. OnElementChanged hands the
 * element two callbacks, OnUpdate and OnScrollTo, which the element can use later to replace the
 * rows or to scroll. Both callbacks use the RecyclerView stored by BuildRecyclerView. Row clicks
 * go from the adapter to the element's handlers, and header taps go to its HeaderClick and
 * HeaderLongClick entries.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using BLM21.Renderer;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BLM21.Control;

[assembly: ExportRenderer(typeof(AndroidListView), typeof(BLM21.Droid.CustomListViewRenderer))]

namespace BLM21.Droid
{
    public class CustomListViewRenderer : ViewRenderer
    {
        public CustomListViewRenderer(Context context) : base(context) => DP = context.Resources.DisplayMetrics.Density;

        private bool DisableScroll { get; set; } = false;

        private RecyclerViewAdapter Adapter { get; set; }

        private List<RowItem> Items { get; set; }

        private float DP { get; set; }

        private RecyclerView RecyclerView { get; set; }

        private global::Android.Widget.RelativeLayout RelativeLayout { get; set; }

        private AndroidListView alv { get; set; }

        private LinearLayoutManager LayoutManager { get; set; }

        /// <summary>
        /// Reads only the first child of Header, which must be a StackLayout. Each Label in it
        /// becomes a bold TextView whose width is the label's WidthRequest in dp turned into
        /// pixels: 80 at density 2 gives 160 px. Returns null when Header has no children.
        /// </summary>
        private LinearLayout ConvertHeader(AndroidListView alv)
        {
            StackLayout sl = alv.Header;
            LinearLayout linearLayout = new LinearLayout(base.Context);
            linearLayout.Orientation = Orientation.Horizontal;
            linearLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
            linearLayout.SetBackgroundColor(sl.BackgroundColor.ToAndroid());

            if (sl.Children.Count > 0)
            {
                StackLayout slFirst = sl.Children[0] as StackLayout;
                // Counts every child, not only labels, so the index passed to HeaderClick is the
                // child's position in slFirst, and a non-label child still uses up an index.
                int row = 0;
                foreach (Xamarin.Forms.View view in slFirst.Children)
                {
                    if (view is Xamarin.Forms.Label tr)
                    {
                        // Copying to a local gives each click lambda its own index; capturing row
                        // directly would make every lambda see its final value.
                        int indexRow = row;
                        TextView tv = new TextView(base.Context);
                        tv.SetTextColor(tr.TextColor.ToAndroid());
                        tv.Text = tr.Text;
                        tv.LayoutParameters = new LinearLayout.LayoutParams(Convert.ToInt32(tr.WidthRequest * DP), ViewGroup.LayoutParams.WrapContent);
                        tv.SetPadding(0, Convert.ToInt32(7 * DP), 0, Convert.ToInt32(7 * DP));
                        tv.SetTypeface(tv.Typeface, TypefaceStyle.Bold);
                        // Start and End map to their own gravity; any other alignment stays
                        // centred.
                        GravityFlags gravityFlags = GravityFlags.Center;
                        if (tr.HorizontalTextAlignment == Xamarin.Forms.TextAlignment.Start)
                        {
                            gravityFlags = GravityFlags.Start;
                        }
                        else if (tr.HorizontalTextAlignment == Xamarin.Forms.TextAlignment.End)
                        {
                            gravityFlags = GravityFlags.End;
                        }
                        tv.Gravity = gravityFlags;
                        linearLayout.AddView(tv);
                        // HeaderClick must hold an entry at every label's position; a null entry
                        // makes the tap do nothing.
                        tv.Click += (s, e) => alv.HeaderClick[indexRow]?.Invoke();
                        // Every header column triggers the same long-click action.
                        tv.LongClick += (s, e) => alv.HeaderLongClick?.Invoke();
                    }

                    row++;
                }
            }
            else
            {
                return null;
            }

            return linearLayout;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            RelativeLayout = new global::Android.Widget.RelativeLayout(base.Context);
            RelativeLayout.LayoutParameters = new global::Android.Widget.RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            alv = (AndroidListView)this.Element;
            alv.OnUpdate = OnUpdate;
            alv.OnScrollTo = OnScrollTo;
            // When PostBuildFilterItems is set, it replaces Items as the initial rows.
            BuildRecyclerView(alv.PostBuildFilterItems == null ? alv.Items : alv.PostBuildFilterItems);
            RelativeLayout.AddView(RecyclerView);

            HorizontalScrollView scroll = new HorizontalScrollView(base.Context);
            scroll.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent);
            scroll.SetBackgroundColor(Controller.Theme.ContentColor.ToAndroid());
            LinearLayout linearLayout = new LinearLayout(base.Context);
            linearLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            linearLayout.Orientation = Orientation.Vertical;
            LinearLayout header = ConvertHeader(alv);

            // Without a header, the layout holds only the list.
            if (header != null)
                linearLayout.AddView(header);

            linearLayout.AddView(RelativeLayout);
            scroll.AddView(linearLayout);

            SetNativeControl(scroll);
        }

        private void BuildRecyclerView(List<RowItem> items)
        {
            Items = items;

            // Inflating with a null root drops the XML root's layout params, so they are set
            // explicitly on the next line.
            RecyclerView = (RecyclerView)LayoutInflater.From(Context).Inflate(Resource.Layout.layout_recycle_view, null);
            RecyclerView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            LayoutManager = new LinearLayoutManager(base.Context);
            RecyclerView.SetLayoutManager(LayoutManager);
            // Nested scrolling follows the element's ScrollEnabled setting.
            RecyclerView.NestedScrollingEnabled = alv.ScrollEnabled;
            Adapter = new RecyclerViewAdapter(Context, Items, alv.Columns, alv.TextAlignment, alv.IsImage, alv.IsBadge, alv.IsPercentBar, alv.IsPotential, alv.IsShortPotential);
            Adapter.OnClick += alv.OnClick;
            Adapter.OnLongClick += alv.OnLongClick;
            RecyclerView.SetAdapter(Adapter);
        }

        private void OnUpdate(List<RowItem> items)
        {
            // ToList hands the adapter its own copy, so later changes to the caller's list do not
            // reach it until the next update. NotifyDataSetChanged then rebinds all rows.
            RecyclerViewAdapter adapter = (RecyclerViewAdapter)RecyclerView.GetAdapter();
            adapter.Data = items.ToList();
            adapter.NotifyDataSetChanged();
        }

        private void OnScrollTo(int position)
        {
            // Negative positions are clamped to 0, so -1 scrolls to the first row.
            RecyclerView.ScrollToPosition(Math.Max(0, position));
        }
    }
}
