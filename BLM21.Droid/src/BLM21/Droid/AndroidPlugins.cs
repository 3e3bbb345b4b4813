/*
 * Connects Xamarin.Forms controls to Android native views and to Google Mobile Ads. The assembly
 * attributes register four renderers: a banner ad view, a ListView, an Entry and a custom
 * ListImage. The banner and the interstitial share one ad listener, which reports load results
 * back to the Forms element, or to the controller when there is no element. The ListImage renderer
 * turns its Source string into an image URI, either as given or by looking up a drawable resource.
 * It does this when the element is attached and again on every property change.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Ads;
using Android.Runtime;
using BLM21.Control;
using BLM21.Renderer;
using Google.Cloud.Firestore;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AdView = BLM21.Renderer.AdView;

[assembly: ExportRenderer(typeof(BLM21.Renderer.AdView), typeof(BLM21.Droid.AndroidAdView))]
[assembly: ExportRenderer(typeof(Xamarin.Forms.ListView), typeof(BLM21.Droid.AndroidCustomListView))]
[assembly: ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(BLM21.Droid.AndroidEntry))]
[assembly: ExportRenderer(typeof(ListImage), typeof(BLM21.Droid.AndroidListImage))]

namespace BLM21.Droid
{
    public class AndroidAdView : ViewRenderer<AdView, global::Android.Gms.Ads.AdView>
    {
        /// <summary>
        /// Sent as the ad unit id of every banner this renderer creates.
        /// </summary>
        string bannerId = "YOUR_BANNER_AD_UNIT_ID";
        public AndroidAdView(Context context) : base(context) { }

        /// <summary>
        /// Converts the screen height from pixels to dp and maps it to a banner height for the
        /// Forms element. For example, 1920 px at density 3 is 640 dp, which gives 62.
        /// </summary>
        int GetSmartBannerDpHeight()
        {
            try
            {
                // Screen height in dp picks the smart-banner height: up to 400 gives 40, up to 720
                // gives 62, otherwise 102.
                var dpHeight = Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density;
                if (dpHeight <= 400) return 40;
                if (dpHeight <= 720) return 62;
                return 102;
            }
            catch (Exception e)
            {
                // Any failure reading the display metrics falls back to the smallest banner
                // height.
                return 40;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdView> e)
        {
            base.OnElementChanged(e);

            // The native ad view is built only while no control exists, so later element changes
            // reuse the first banner.
            if (Control == null)
            {
                var adView = new global::Android.Gms.Ads.AdView(Context)
                {
                    AdSize = AdSize.SmartBanner,
                    AdUnitId = bannerId,
                    AdListener = new CustomAdListener(Element)
                };

                var requestbuilder = new AdRequest.Builder();

                // Loading, sizing and attaching the native view are posted to the main thread, as
                // Android views require.
                Device.BeginInvokeOnMainThread(() =>
                {
                    adView.LoadAd(requestbuilder.Build());
                    // The height is set on the Forms element so that the layout reserves space
                    // matching the smart banner.
                    e.NewElement.HeightRequest = GetSmartBannerDpHeight();
                    SetNativeControl(adView);
                });
            }
        }
    }

    /// <summary>
    /// Shared by banners and the interstitial. The element it holds decides where a failure is
    /// reported.
    /// </summary>
    class CustomAdListener : AdListener
    {
        AdView Element { get; set; }

        public CustomAdListener(AdView element)
        {
            Element = element;
        }

        public override void OnAdFailedToLoad(int errorCode)
        {
            // A null element marks the interstitial listener, whose failure falls back to the
            // controller's default interstitial.
            if (Element != null)
                Element.SetInactive(errorCode, "");
            else
                Controller.DefaultInterstitial();
            base.OnAdFailedToLoad(errorCode);
        }

        public override void OnAdLoaded()
        {
            Element?.SetActive();
            base.OnAdLoaded();
        }

    }

    /// <summary>
    /// Keeps exactly one loaded interstitial. The constructor loads it so the first ShowAd call
    /// already has an ad ready.
    /// </summary>
    public class AndroidAdViewInterstitial : IAdInterstitial
    {
        /// <summary>
        /// Replaced by each Load, so the previous ad object is dropped.
        /// </summary>
        private InterstitialAd interstitial;

        public AndroidAdViewInterstitial()
        {
            Load();
        }

        public void ShowAd(bool show)
        {
            if (show)
                interstitial?.Show();
            // A fresh ad is loaded after every call, shown or not, since an interstitial can be
            // shown only once.
            Load();
        }
        void Load()
        {
            string interstitialAd = "YOUR_INTERSTITIAL_AD_UNIT_ID";

            // Built on the application context, not the current activity.
            interstitial = new InterstitialAd(CrossCurrentActivity.Current.AppContext);
            // The null element sends load failures down the controller's default-interstitial path
            // in the listener.
            interstitial.AdListener = new CustomAdListener(null);
            interstitial.AdUnitId = interstitialAd;
            interstitial.LoadAd(new AdRequest.Builder().Build());
        }
    }

    class AndroidCustomListView : Xamarin.Forms.Platform.Android.ListViewRenderer
    {
        public AndroidCustomListView(Context context) : base(context) { }

        private void AndroidCustomListView_FocusChange(object sender, global::Android.Views.View.FocusChangeEventArgs e)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                var list = Control;
                // Nested scrolling lets the native list cooperate with a scrolling parent instead
                // of taking every scroll gesture.
                list.NestedScrollingEnabled = true;
            }
        }
    }

    class AndroidEntry : EntryRenderer
    {
        public AndroidEntry(Context c) : base(c) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // A transparent drawable replaces the EditText's default background, so the entry
                // shows no underline or box.
                global::Android.Graphics.Drawables.GradientDrawable gd = new global::Android.Graphics.Drawables.GradientDrawable();
                gd.SetColor(global::Android.Graphics.Color.Transparent);
                Control.SetBackgroundDrawable(gd);
                // The raw input type keeps plain text entry but asks the keyboard not to offer
                // suggestions.
                Control.SetRawInputType(global::Android.Text.InputTypes.ClassText | global::Android.Text.InputTypes.TextFlagNoSuggestions);
                // Zero padding lines the text up with the edges of the Forms element.
                Control.SetPadding(0, 0, 0, 0);
            }
        }
    }

    public class AndroidListImage : Xamarin.Forms.Platform.Android.ViewRenderer
    {
        global::Android.Widget.ImageView ImageView { get; set; }
        string PackageName { get; set; }

        public AndroidListImage(Context context) : base(context)
        {
            // The package name is cached once so that every resource lookup searches this app's
            // resources.
            PackageName = context.PackageName;
        }

        /// <summary>
        /// Looks up a resource id by name and type. For example, name "team" with type "drawable"
        /// returns that drawable's id, or 0 when no such resource exists.
        /// </summary>
        int GetResourceId(string pVariableName, string pResourcename, string pPackageName)
        {
            try
            {
                return Resources.GetIdentifier(pVariableName, pResourcename, pPackageName);
            }
            catch (Exception e)
            {
                // Zero is the "not found" resource id, giving a URI that resolves to no image.
                return 0;
            }
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            // A new ImageView is created on each element change and then kept for property
            // updates.
            ImageView = new global::Android.Widget.ImageView(Context);

            ListImage image = Element as ListImage;
            // Empty source keeps layout space by hiding a placeholder image instead of removing
            // the view.
            if (image.Source == "")
            {
                ImageView.Visibility = global::Android.Views.ViewStates.Invisible;
                ImageView.SetImageURI(global::Android.Net.Uri.Parse("android.resource://com.example.gameapp/" + GetResourceId("maj", "drawable", PackageName).ToString()));
            }
            else
            {
                ImageView.Visibility = global::Android.Views.ViewStates.Visible;
                // A slash marks a full URI or path; otherwise the name is a drawable resource with
                // any ".png" removed.
                if (image.Source.Contains("/"))
                {
                    // Sources such as a content URI or a file path are parsed and used as given.
                    ImageView.SetImageURI(global::Android.Net.Uri.Parse(image.Source));
                }
                else
                {
                    // For example, "team.png" becomes "team", is looked up as a drawable, and its
                    // numeric id is appended to the android.resource URI.
                    ImageView.SetImageURI(global::Android.Net.Uri.Parse("android.resource://com.example.gameapp/" + GetResourceId(image.Source.Replace(".png", ""), "drawable", PackageName).ToString()));
                }
            }

            // Registers the ImageView as the native control, so OnElementPropertyChanged can later
            // update the same instance.
            SetNativeControl(ImageView);
        }

        /// <summary>
        /// Reuses the ImageView built in OnElementChanged and reapplies the same source rules on
        /// every property change.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            ListImage image = Element as ListImage;
            // These branches mirror OnElementChanged, so any change to the source rules must be
            // made in both places.
            if (image.Source == "")
            {
                ImageView.Visibility = global::Android.Views.ViewStates.Invisible;
                ImageView.SetImageURI(global::Android.Net.Uri.Parse("android.resource://com.example.gameapp/" + GetResourceId("maj", "drawable", PackageName).ToString()));
            }
            else
            {
                ImageView.Visibility = global::Android.Views.ViewStates.Visible;
                if (image.Source.Contains("/"))
                {
                    ImageView.SetImageURI(global::Android.Net.Uri.Parse(image.Source));
                }
                else
                {
                    ImageView.SetImageURI(global::Android.Net.Uri.Parse("android.resource://com.example.gameapp/" + GetResourceId(image.Source.Replace(".png", ""), "drawable", PackageName).ToString()));
                }
            }
        }
    }
}
