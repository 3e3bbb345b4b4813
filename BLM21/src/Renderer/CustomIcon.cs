using BLM21.Control;
using System.Linq;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// IconView on a coloured background that takes part in controller navigation. It has no tap
    /// of its own: touch falls through to the layout around it, and the controller A button runs
    /// that same tap.
    /// </summary>
    public class CustomIcon : IconView, IGameController
    {
        public static readonly BindableProperty IconBackgroundColorProperty = BindableProperty.Create("IconBackgroundColor", typeof(Color), typeof(CustomIcon), Color.Transparent, propertyChanged: (b, o, n) => ((CustomIcon)b).BackgroundColor = (Color)n);
        public Color IconBackgroundColor
        {
            get { return (Color)GetValue(IconBackgroundColorProperty); }
            set { SetValue(IconBackgroundColorProperty, value); }
        }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// Setting this always re-applies the highlight, even when the value is unchanged.
        /// </summary>
        public bool GCSelected
        {
            get => _GCSelected;
            set
            {
                _GCSelected = value;
                if (value)
                    GCOnSelect();
                else
                    GCOnUnselect();
            }
        }
        /// <summary>
        /// Hidden icons are skipped; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible; set { } }

        /// <summary>
        /// Runs the tap of the nearest enclosing view that has one, as a touch on the icon would.
        /// </summary>
        public void GCButtonA()
        {
            for (Element parent = Parent; parent != null; parent = parent.Parent)
            {
                if (parent is Xamarin.Forms.View view)
                {
                    var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (tap != null)
                    {
                        tap.SendTapped(view);
                        return;
                    }
                }
            }
        }

        public void GCOnSelect()
        {
            Scale = 1.2;
        }

        public void GCOnUnselect()
        {
            Scale = 1;
        }
    }
}
