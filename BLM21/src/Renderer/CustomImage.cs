using BLM21.Control;
using System;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// Image that runs OnClick when tapped or pressed with the controller A button, and grows
    /// slightly while the controller selects it.
    /// </summary>
    public class CustomImage : Image, IGameController
    {
        public Action OnClick { get; set; }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// Setting this always re-applies the scale, even when the value is unchanged.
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
        /// Hidden images are skipped; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible; set { } }

        public CustomImage() : base()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                OnClick?.Invoke();
            };
            GestureRecognizers.Add(tap);
        }

        public void GCButtonA()
        {
            OnClick?.Invoke();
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
