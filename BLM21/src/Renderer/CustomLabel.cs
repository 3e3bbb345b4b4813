using BLM21.Control;
using System;
using Xamarin.Forms;

namespace BLM21.Renderer
{
    /// <summary>
    /// Label that runs OnClick when tapped or pressed with the controller A button, and shows the
    /// controller selection as an underline.
    /// </summary>
    public class CustomLabel : Label, IGameController
    {
        public Action OnClick { get; set; }

        /// <summary>
        /// A label forced invisible is skipped by controller navigation even while it shows.
        /// </summary>
        public bool ForceInvisible { get; set; }

        public bool _GCSelected { get; set; }
        /// <summary>
        /// Setting this always re-applies the underline, even when the value is unchanged.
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
        /// Hidden labels are skipped; assignments are ignored.
        /// </summary>
        public bool GCIsSelectable { get => IsVisible && !ForceInvisible; set { } }

        public CustomLabel() : base()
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
            TextDecorations = TextDecorations.Underline;
        }

        public void GCOnUnselect()
        {
            TextDecorations = TextDecorations.None;
        }
    }
}
