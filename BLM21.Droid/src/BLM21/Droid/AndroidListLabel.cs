/*
 * Shows a ListLabel on Android as a native TextView, copying its text, color, size, alignment and
 * bold style when an element is attached. Badge labels get padding and a rounded, colored
 * background, and are wrapped in a centered LinearLayout that becomes the native control in place
 * of the TextView. Later property changes update that same TextView, so OnElementChanged must
 * first have run with a non-null element.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using BLM21.Droid;
using BLM21.Renderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ListLabel), typeof(AndroidListLabel))]
namespace BLM21.Droid
{
    public class AndroidListLabel : ViewRenderer
    {
        TextView TextView { get; set; }
        /// <summary>
        /// Pixels per dp for this display, read once in the constructor and used by ToDP for every
        /// badge measurement.
        /// </summary>
        float DP { get; set; }

        public AndroidListLabel(Context context) : base(context)
        {
            DP = this.Resources.DisplayMetrics.Density;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // A renderer being detached gets no new element, and has nothing to draw.
            if (e.NewElement == null)
            {
                return;
            }

            // A fresh TextView is built for each newly attached element, so nothing is carried
            // over from a previous element.
            TextView = new TextView(Context);

            var element = (Element as ListLabel);
            var align = element.HorizontalTextAlignment;
            var fontAttributes = element.FontAttributes;

            TextView.Text = element.Text;
            // The width wraps the text and the height fills the parent. These are LinearLayout
            // parameters, which suit the badge wrapper.
            TextView.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.WrapContent, global::Android.Views.ViewGroup.LayoutParams.MatchParent);
            TextView.SetTextColor(element.TextColor.ToAndroid());
            TextView.SetTextSize(global::Android.Util.ComplexUnitType.Sp, (float)element.FontSize);

            if (element.AutoSize)
            {
                // Text may shrink to fit in 1-unit steps. Unit 2 is the Android scaled-pixel unit.
                // For example, FontSize 14 gives a range of 9 to 14 sp.
                AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(TextView,
                    Convert.ToInt32(element.FontSize - 5),
                    Convert.ToInt32(element.FontSize),
                    1, 2);
            }

            // Only Center and End set gravity, so any other alignment keeps the TextView's own
            // gravity.
            if (align == TextAlignment.Center)
            {
                TextView.Gravity = global::Android.Views.GravityFlags.Center;
            }
            else if (align == TextAlignment.End)
            {
                TextView.Gravity = global::Android.Views.GravityFlags.End;
            }

            // The check uses equality, so a combined Bold and Italic value does not take this
            // branch.
            if (fontAttributes == FontAttributes.Bold)
            {
                TextView.SetTypeface(null, TypefaceStyle.Bold);
            }

            if (element.IsBadge)
            {
                // 6 dp of padding on the sides and 3 dp above and below. At density 2, that is 12
                // px and 6 px.
                TextView.SetPadding(ToDP(6), ToDP(3), ToDP(6), ToDP(3));

                var circle = new global::Android.Graphics.Drawables.GradientDrawable();
                // The eight values are x and y radii for the four corners, all 8 dp, which gives
                // the background rounded corners.
                circle.SetCornerRadii(new float[] { ToDP(8), ToDP(8), ToDP(8), ToDP(8), ToDP(8), ToDP(8), ToDP(8), ToDP(8) });
                circle.SetColor(element.BadgeColor.ToAndroid());
                TextView.SetBackground(circle);

                var layout = new global::Android.Widget.LinearLayout(Context);
                layout.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.MatchParent, global::Android.Views.ViewGroup.LayoutParams.MatchParent);
                layout.SetGravity(global::Android.Views.GravityFlags.Center);
                layout.AddView(TextView);

                // The wrapper becomes the native control, but the TextView property still points
                // at the inner TextView, so later updates reach the text.
                SetNativeControl(layout);
            }
            else
            {
                SetNativeControl(TextView);
            }

        }


        int ToDP(int size)
        {
            // For example, 8 dp at density 2.75 gives 22 px.
            return Convert.ToInt32(size * DP);
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                TextView.Text = (Element as ListLabel).Text;
                // The layout parameters are set again after the text changes.
                TextView.LayoutParameters = new global::Android.Widget.LinearLayout.LayoutParams(global::Android.Views.ViewGroup.LayoutParams.WrapContent, global::Android.Views.ViewGroup.LayoutParams.MatchParent);
            }
            else if (e.PropertyName == Label.TextColorProperty.PropertyName)
            {
                TextView.SetTextColor((Element as ListLabel).TextColor.ToAndroid());

            }
            else if (e.PropertyName == Label.FontSizeProperty.PropertyName)
            {
                TextView.SetTextSize(global::Android.Util.ComplexUnitType.Sp, (float)(Element as ListLabel).FontSize);
            }
            else if (e.PropertyName == Label.HorizontalTextAlignmentProperty.PropertyName)
            {
                if ((Element as ListLabel).HorizontalTextAlignment == TextAlignment.Center)
                {
                    TextView.Gravity = global::Android.Views.GravityFlags.Center;
                }
                else if ((Element as ListLabel).HorizontalTextAlignment == TextAlignment.End)
                {
                    TextView.Gravity = global::Android.Views.GravityFlags.End;
                }

            }
            else if (e.PropertyName == Label.FontAttributesProperty.PropertyName)
            {
                if ((Element as ListLabel).FontAttributes == FontAttributes.Bold)
                {
                    TextView.SetTypeface(null, TypefaceStyle.Bold);
                }
                else
                {
                    TextView.SetTypeface(null, TypefaceStyle.Normal);
                }
            }

            // This runs after every property change, whatever its name. For badges, it relies on
            // the GradientDrawable that OnElementChanged set as the background.
            if ((Element as ListLabel).IsBadge)
            {
                (TextView.Background as global::Android.Graphics.Drawables.GradientDrawable).SetColor((Element as ListLabel).BadgeColor.ToAndroid());
            }
            else
            {
                TextView.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            }
        }
    }
}
