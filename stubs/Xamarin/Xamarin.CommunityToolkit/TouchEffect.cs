// Stand-in for the Xamarin.CommunityToolkit library: the touch effect, attached properties whose command runs when the view is tapped.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// With no renderer to watch the finger, the tap comes from the host: on a tap it reads
    /// GetCommand and GetCommandParameter from the tapped element or its nearest ancestor that
    /// has a command, and runs the command when GetIsAvailable is true and CanExecute allows it.
    /// </summary>
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TouchEffect), null);

        public static readonly BindableProperty IsAvailableProperty = BindableProperty.CreateAttached("IsAvailable", typeof(bool), typeof(TouchEffect), true);

        /// <summary>
        /// From here down the properties are only stored: nothing recolours the background or
        /// animates on press, and children keep taking input, unlike the toolkit's TouchEffect,
        /// which applies these colours and animation during a touch and makes children input
        /// transparent when asked.
        /// </summary>
        public static readonly BindableProperty NativeAnimationProperty = BindableProperty.CreateAttached("NativeAnimation", typeof(bool), typeof(TouchEffect), false);

        public static readonly BindableProperty NativeAnimationColorProperty = BindableProperty.CreateAttached("NativeAnimationColor", typeof(Color), typeof(TouchEffect), Color.Default);

        public static readonly BindableProperty NormalBackgroundColorProperty = BindableProperty.CreateAttached("NormalBackgroundColor", typeof(Color), typeof(TouchEffect), Color.Default);

        public static readonly BindableProperty PressedBackgroundColorProperty = BindableProperty.CreateAttached("PressedBackgroundColor", typeof(Color), typeof(TouchEffect), Color.Default);

        public static readonly BindableProperty ShouldMakeChildrenInputTransparentProperty = BindableProperty.CreateAttached("ShouldMakeChildrenInputTransparent", typeof(bool), typeof(TouchEffect), true);

        public static ICommand GetCommand(BindableObject bindable)
        {
            return (ICommand)bindable.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject bindable, ICommand value)
        {
            bindable.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(BindableObject bindable)
        {
            return bindable.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(BindableObject bindable, object value)
        {
            bindable.SetValue(CommandParameterProperty, value);
        }

        public static bool GetIsAvailable(BindableObject bindable)
        {
            return (bool)bindable.GetValue(IsAvailableProperty);
        }

        public static void SetIsAvailable(BindableObject bindable, bool value)
        {
            bindable.SetValue(IsAvailableProperty, value);
        }

        public static bool GetNativeAnimation(BindableObject bindable)
        {
            return (bool)bindable.GetValue(NativeAnimationProperty);
        }

        public static void SetNativeAnimation(BindableObject bindable, bool value)
        {
            bindable.SetValue(NativeAnimationProperty, value);
        }

        public static Color GetNativeAnimationColor(BindableObject bindable)
        {
            return (Color)bindable.GetValue(NativeAnimationColorProperty);
        }

        public static void SetNativeAnimationColor(BindableObject bindable, Color value)
        {
            bindable.SetValue(NativeAnimationColorProperty, value);
        }

        public static Color GetNormalBackgroundColor(BindableObject bindable)
        {
            return (Color)bindable.GetValue(NormalBackgroundColorProperty);
        }

        public static void SetNormalBackgroundColor(BindableObject bindable, Color value)
        {
            bindable.SetValue(NormalBackgroundColorProperty, value);
        }

        public static Color GetPressedBackgroundColor(BindableObject bindable)
        {
            return (Color)bindable.GetValue(PressedBackgroundColorProperty);
        }

        public static void SetPressedBackgroundColor(BindableObject bindable, Color value)
        {
            bindable.SetValue(PressedBackgroundColorProperty, value);
        }

        public static bool GetShouldMakeChildrenInputTransparent(BindableObject bindable)
        {
            return (bool)bindable.GetValue(ShouldMakeChildrenInputTransparentProperty);
        }

        public static void SetShouldMakeChildrenInputTransparent(BindableObject bindable, bool value)
        {
            bindable.SetValue(ShouldMakeChildrenInputTransparentProperty, value);
        }
    }
}
