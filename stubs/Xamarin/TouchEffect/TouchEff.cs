// Stand-in for the TouchEffect library: attached properties whose command runs when the view is tapped.
using System.Windows.Input;
using Xamarin.Forms;

namespace TouchEffect
{
    /// <summary>
    /// With no renderer to watch the finger, the tap comes from the host: on a tap it reads
    /// GetCommand from the tapped element or its nearest ancestor that has a command, and runs it
    /// with a null parameter when CanExecute allows it.
    /// </summary>
    public static class TouchEff
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEff), null);

        public static readonly BindableProperty PressedBackgroundColorProperty = BindableProperty.CreateAttached("PressedBackgroundColor", typeof(Color), typeof(TouchEff), Color.Default);

        public static ICommand GetCommand(BindableObject bindable)
        {
            return (ICommand)bindable.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject bindable, ICommand value)
        {
            bindable.SetValue(CommandProperty, value);
        }

        public static Color GetPressedBackgroundColor(BindableObject bindable)
        {
            return (Color)bindable.GetValue(PressedBackgroundColorProperty);
        }

        public static void SetPressedBackgroundColor(BindableObject bindable, Color value)
        {
            bindable.SetValue(PressedBackgroundColorProperty, value);
        }
    }
}
