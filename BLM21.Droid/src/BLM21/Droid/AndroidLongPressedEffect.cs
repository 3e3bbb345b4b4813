using BLM21.Control;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;

[assembly: ExportEffect(typeof(BLM21.Droid.AndroidLongPressedEffect), nameof(BLM21.Control.LongPressedEffect))]

namespace BLM21.Droid
{
    /// <summary>
    /// Runs the command attached through LongPressedEffect when the view is long-pressed.
    /// </summary>
    public class AndroidLongPressedEffect : PlatformEffect
    {
        private bool _attached;

        public static void Initialize()
        {
        }

        public AndroidLongPressedEffect()
        {
        }

        protected override void OnAttached()
        {
            // The flag keeps a second attach from subscribing the long click handler twice.
            if (_attached == false)
            {
                // Some elements have no native control, so the long click is taken from the
                // container instead.
                if (Control != null)
                {
                    Control.LongClickable = true;

                    Control.LongClick += Control_LongClick;
                }
                else
                {
                    Container.LongClickable = true;

                    Container.LongClick += Control_LongClick;
                }

                _attached = true;
            }
        }

        private void Control_LongClick(object sender, Android.Views.View.LongClickEventArgs e)
        {
            // Command and parameter are read on each long click, so later changes to them are
            // picked up.
            var command = LongPressedEffect.GetCommand(Element);

            if (command != null)
            {
                command.Execute(LongPressedEffect.GetCommandParameter(Element));
            }

            // The long click is consumed: no tap follows it.
            e.Handled = true;
        }

        protected override void OnDetached()
        {
            // Unsubscribes from the same view it subscribed to, chosen by the same Control null
            // check.
            if (_attached == true)
            {
                if (Control != null)
                {
                    Control.LongClick -= Control_LongClick;
                }
                else
                {
                    Container.LongClick -= Control_LongClick;
                }

                _attached = false;
            }
        }
    }
}
