/*
 * Shows an IconView on Android as a native ImageView holding a drawable resource tinted with the
 * element's Foreground colour. The ImageView is created once, on first attach. After that, each
 * element change and each change to Source or Foreground re-runs UpdateBitmap. UpdateBitmap looks
 * up the drawable by name, recolours it and tells the element that its native size changed. A
 * disposed flag stops any update after Dispose.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

using AndroidX.Core.Graphics.Drawable;
using BLM21.Renderer;
using BLM21.Android;

[assembly: ExportRenderer(typeof(IconView), typeof(AndroidIconViewRenderer))]

namespace BLM21.Android
{
    public class AndroidIconViewRenderer : ViewRenderer<IconView, global::Android.Widget.ImageView>
    {
        bool _isDisposed;

        public AndroidIconViewRenderer()
        {
            // Turns off automatic packaging of the element's child views, so this renderer
            // supplies only its own ImageView.
            AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Makes Dispose idempotent, and sets the flag before the base call so that any later
            // UpdateBitmap returns without touching Control.
            if (_isDisposed)
                return;

            _isDisposed = true;

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<IconView> e)
        {
            base.OnElementChanged(e);

            // A null OldElement means this is the first attach, so the ImageView is created here
            // and then reused when the element is swapped.
            if (e.OldElement == null)
                SetNativeControl(new global::Android.Widget.ImageView(Context));

            UpdateBitmap(e.OldElement);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == IconView.SourceProperty.PropertyName)
                UpdateBitmap();

            if (e.PropertyName == IconView.ForegroundProperty.PropertyName)
                UpdateBitmap();
        }

        private void UpdateBitmap(IconView previous = null)
        {
            if (!_isDisposed)
            {
                // A null or whitespace Source leaves whatever drawable the ImageView already
                // shows.
                if (!string.IsNullOrWhiteSpace(Element.Source))
                {
                    // Mutate gives this view its own drawable state, so the colour filter does not
                    // spread to other uses of the same resource.
                    var drawable = ResourceManager.GetDrawable(Resources, Element.Source).Mutate();
                    // LightingColorFilter computes channel*mul/255+add, clamped to 255. With both
                    // set to a foreground of (200,0,0), red becomes at least 200 and green and
                    // blue become 0, so the icon takes that colour.
                    drawable.SetColorFilter(new LightingColorFilter(Element.Foreground.ToAndroid(), Element.Foreground.ToAndroid()));
                    // The filter ignores alpha, so the foreground's alpha (0–255) is applied to
                    // the drawable directly.
                    drawable.Alpha = Element.Foreground.ToAndroid().A;
                    Control.SetImageDrawable(drawable);
                    ((IVisualElementController)Element).NativeSizeChanged();
                }
            }
        }
    }
}
