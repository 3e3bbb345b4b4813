/*
 * Holds the Command and CommandParameter for a plain press as attached properties on the view
 * itself, not on the effect instance. This means they can be set or bound on any BindableObject,
 * apart from the effect being added to its Effects.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace BLM21.Control
{
    /// <summary>
    /// Runs the attached Command, with the attached CommandParameter, when the view is pressed.
    /// The platform part is exported under "BLM21.PressedEffect" (ResolutionGroupName "BLM21").
    /// </summary>
    public class PressedEffect : RoutingEffect
    {
        /// <summary>
        /// Must equal the name the platform effect is exported under, or the effect is never
        /// resolved.
        /// </summary>
        public PressedEffect() : base("BLM21." + nameof(PressedEffect))
        {
        }

        /// <summary>
        /// Null when unset.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(PressedEffect), null);

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Typed as object, so any value, including null, can be passed to the command.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(PressedEffect), null);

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
