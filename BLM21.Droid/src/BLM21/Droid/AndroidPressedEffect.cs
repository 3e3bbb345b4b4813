/*
 * Runs the command attached through PressedEffect when the native view is tapped. OnAttached makes
 * the native control clickable, or the container when there is no control, and subscribes the
 * click handler; OnDetached unsubscribes it from the same view. The _attached flag keeps attach
 * and detach paired. The handler reads the command and its parameter from the element at click
 * time, so values set after attaching are used.
 */
using BLM21.Control;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;

[assembly: ResolutionGroupName("BLM21")]
[assembly: ExportEffect(typeof(BLM21.Droid.AndroidPressedEffect), nameof(BLM21.Control.PressedEffect))]

namespace BLM21.Droid
{
    public class AndroidPressedEffect : PlatformEffect
    {
        private bool _attached;

        /// <summary>
        /// Empty; calling it does nothing.
        /// </summary>
        public static void Initialize()
        {
        }

        public AndroidPressedEffect()
        {
        }

        protected override void OnAttached()
        {
            // The guard stops a second subscription, which would run the command twice per tap.
            if (_attached == false)
            {
                if (Control != null)
                {
                    // Needed to get Clicks,...
                    Control.Clickable = true;

                    Control.Click += Control_Click;
                }
                else
                {
                    // Needed to get Clicks,...
                    Container.Clickable = true;

                    Container.Click += Control_Click;
                }

                _attached = true;
            }
        }

        private void Control_Click(object sender, EventArgs e)
        {
            var command = PressedEffect.GetCommand(Element);

            // With no command set, the tap is ignored.
            if (command != null)
            {
                command.Execute(PressedEffect.GetCommandParameter(Element));
            }
        }

        protected override void OnDetached()
        {
            if (_attached == true)
            {
                // Uses the same Control-or-Container test as OnAttached, so the handler is removed
                // from the view it was added to.
                if (Control != null)
                {
                    Control.Clickable = true;

                    Control.Click -= Control_Click;
                }
                else
                {
                    Container.Clickable = true;

                    Container.Click -= Control_Click;
                }

                _attached = false;
            }
        }
    }
}
