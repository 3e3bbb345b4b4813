/*
 * Wraps an optional view as an IGameController and forwards selection changes and the A button to
 * delegates supplied by the caller. Assigning GCSelected is what fires the select or unselect
 * callback.
 */
using System;
using Xamarin.Forms;
using BLM21.Control;
using LegacyCore.Model;

namespace BLM21.Renderer
{
    public class GenericGameController : ContentView, IGameController
    {
        public bool _GCSelected { get; set; }
        /// <summary>
        /// Each assignment fires a callback, even if the value is unchanged, so setting true twice
        /// runs OnSelect twice.
        /// </summary>
        public bool GCSelected {
            get { return _GCSelected; }
            set { _GCSelected = value; if (value) GCOnSelect(); else GCOnUnselect(); }
        }

        /// <summary>
        /// Selectability follows visibility, so a hidden controller is not selectable; assigning
        /// this property has no effect.
        /// </summary>
        public bool GCIsSelectable { get { return IsVisible; } set { } }
        public Action OnPress { get; set; }
        public Action OnLongPress { get; set; }
        public Action OnSelect { get; set; }
        public Action OnUnselect { get; set; }
        public bool HasView { get; set; }

        public GenericGameController(Xamarin.Forms.View view, Action onSelect, Action onUnselect, Action onPress, Action onLongPress)
        {
            Content = view;
            OnPress = onPress;
            OnLongPress = onLongPress;
            OnSelect = onSelect;
            OnUnselect = onUnselect;
            HasView = true;
        }

        /// <summary>
        /// Leaves Content unset and HasView false, for controllers that only route input.
        /// </summary>
        public GenericGameController(Action onSelect, Action onUnselect, Action onPress, Action onLongPress)
        {
            OnPress = onPress;
            OnLongPress = onLongPress;
            OnSelect = onSelect;
            OnUnselect = onUnselect;
        }

        public void GCButtonA()
        {
            // Null delegates are skipped, so any callback may be passed as null.
            OnPress?.Invoke();
        }

        public void GCOnSelect()
        {
            OnSelect?.Invoke();
        }

        public void GCOnUnselect()
        {
            OnUnselect?.Invoke();
        }
    }
}
