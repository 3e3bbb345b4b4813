/*
 * Draws a horizontal percent bar: an outer rounded layout with a weight sum of 100 holds an inner
 * rounded layout whose weight is the element's Percent, so the inner fill takes that share of the
 * width. OnElementChanged builds both views and keeps the inner one in ValueLayout.
 * OnElementPropertyChanged then resizes it when Percent changes and recolours it on every property
 * change, so it depends on OnElementChanged having run first.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using BLM21.Renderer;
using System;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ListPercentBar), typeof(BLM21.Droid.AndroidListPercentBar))]

namespace BLM21.Droid
{
    public class AndroidListPercentBar : ViewRenderer
    {
        public AndroidListPercentBar(Context context) : base(context)
        {
            // Density is pixels per dp, which ToDP uses to turn dp sizes into pixels.
            DP = this.Resources.DisplayMetrics.Density;
        }

        private LinearLayout ValueLayout { get; set; }

        private float DP { get; set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            LinearLayout linearLayout = new LinearLayout(base.Context);
            ValueLayout = new LinearLayout(base.Context);

            ListPercentBar lpb = this.Element as ListPercentBar;

            linearLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // With a weight sum of 100 and an inner width of 0, the inner weight acts as a
            // percentage: a Percent of 25 fills a quarter of the bar.
            linearLayout.WeightSum = 100;
            var background = new GradientDrawable();
            // Eight values give one x/y radius pair for each of the four corners, all 4 dp; at
            // density 2.0 each is 8 px.
            background.SetCornerRadii(new float[] { ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4) });
            background.SetColor(lpb.BarColor.ToAndroid());

            linearLayout.SetBackground(background);

            ValueLayout.SetBackgroundColor(lpb.ValueColor.ToAndroid());
            ValueLayout.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, Convert.ToSingle(lpb.Percent));

            background = new GradientDrawable();
            background.SetCornerRadii(new float[] { ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4), ToDP(4) });
            background.SetColor(lpb.ValueColor.ToAndroid());

            ValueLayout.SetBackground(background);

            TextView tv = new TextView(base.Context);
            tv.Text = ".";
            tv.SetTextSize(global::Android.Util.ComplexUnitType.Px, 10);
            ValueLayout.AddView(tv);
            linearLayout.AddView(ValueLayout);

            SetNativeControl(linearLayout);
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest value rather than truncating: at density 1.5, 4 dp
        /// becomes 6 px.
        /// </summary>
        private int ToDP(int size) => Convert.ToInt32(size * DP);

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ListPercentBar.PercentProperty.PropertyName)
            {
                // A fresh LayoutParams with width 0 is assigned so the new weight alone sets the
                // fill and the layout is redone.
                ValueLayout.LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, Convert.ToSingle((this.Element as ListPercentBar).Percent));
            }

            (ValueLayout.Background as GradientDrawable).SetColor((this.Element as ListPercentBar).ValueColor.ToAndroid());
        }
    }
}
