/*
 * Declares the two attached properties, Command and CommandParameter, that a view carries along
 * with the effect. The Android effect exported under the same name reads both from its element on
 * every long click, so a command bound or changed after the effect is added is still the one that
 * runs.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace BLM21.Control
{
    /// <summary>
    /// Runs the attached Command, with the attached CommandParameter, when the view is long-pressed.
    /// The platform part is looked up as "BLM21.LongPressedEffect" (ResolutionGroupName "BLM21").
    /// </summary>
    public class LongPressedEffect : RoutingEffect
    {
        /// <summary>
        /// This name has to match the platform effect's export name within the resolution group;
        /// otherwise no platform effect is found and long presses do nothing.
        /// </summary>
        public LongPressedEffect() : base("BLM21." + nameof(LongPressedEffect))
        {
        }

        /// <summary>
        /// Null by default; with no command the Android effect still marks the long click handled,
        /// so no tap follows, but nothing runs.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(LongPressedEffect), null);

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Handed to Execute unchanged, so it is null when never set.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(LongPressedEffect), null);

        public static object GetCommandParameter(BindableObject view)
        {
            return view.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }
    }
}
