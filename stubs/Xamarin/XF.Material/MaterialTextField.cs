// Stand-in for the XF.Material library: the material text field, a ContentView around one Entry.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialTextField : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MaterialTextField), null, BindingMode.TwoWay, propertyChanged: OnTextChanged);

        /// <summary>
        /// The placeholder is only the Entry's own hint text in this stub, whereas XF.Material
        /// draws it as a placeholder label that floats above the typed text.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(MaterialTextField), null, propertyChanged: (b, o, n) => ((MaterialTextField)b).entry.Placeholder = (string)n);

        public static readonly BindableProperty InputTypeProperty = BindableProperty.Create(nameof(InputType), typeof(MaterialTextFieldInputType), typeof(MaterialTextField), MaterialTextFieldInputType.Default, propertyChanged: (b, o, n) => ((MaterialTextField)b).ApplyInputType());

        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(MaterialTextField), ReturnType.Default, propertyChanged: (b, o, n) => ((MaterialTextField)b).entry.ReturnType = (ReturnType)n);

        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(MaterialTextField), null);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MaterialTextField), Color.Default, propertyChanged: (b, o, n) => ((MaterialTextField)b).entry.TextColor = (Color)n);

        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(MaterialTextField), Color.Default, propertyChanged: (b, o, n) => ((MaterialTextField)b).entry.PlaceholderColor = (Color)n);

        /// <summary>
        /// From here to CardBackgroundColor the values are only stored: no propertyChanged passes
        /// them to the entry, and nothing draws an underline, helper text or card, unlike
        /// XF.Material, which renders these around the field.
        /// </summary>
        public static readonly BindableProperty AlwaysShowUnderlineProperty = BindableProperty.Create(nameof(AlwaysShowUnderline), typeof(bool), typeof(MaterialTextField), false);

        public static readonly BindableProperty HelperTextProperty = BindableProperty.Create(nameof(HelperText), typeof(string), typeof(MaterialTextField), null);

        public static readonly BindableProperty HelperTextColorProperty = BindableProperty.Create(nameof(HelperTextColor), typeof(Color), typeof(MaterialTextField), Color.Default);

        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(MaterialTextField), Color.Default);

        public static readonly BindableProperty UnderlineColorProperty = BindableProperty.Create(nameof(UnderlineColor), typeof(Color), typeof(MaterialTextField), Color.Default);

        public static readonly BindableProperty CardBackgroundColorProperty = BindableProperty.Create(nameof(CardBackgroundColor), typeof(Color), typeof(MaterialTextField), Color.Default);

        private readonly Entry entry;

        public MaterialTextField()
        {
            entry = new Entry();
            entry.TextChanged += (sender, e) => Text = e.NewTextValue;
            entry.Completed += (sender, e) => RunReturnCommand();
            Content = entry;
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public MaterialTextFieldInputType InputType
        {
            get => (MaterialTextFieldInputType)GetValue(InputTypeProperty);
            set => SetValue(InputTypeProperty, value);
        }

        public ReturnType ReturnType
        {
            get => (ReturnType)GetValue(ReturnTypeProperty);
            set => SetValue(ReturnTypeProperty, value);
        }

        public ICommand ReturnCommand
        {
            get => (ICommand)GetValue(ReturnCommandProperty);
            set => SetValue(ReturnCommandProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color PlaceholderColor
        {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }

        public bool AlwaysShowUnderline
        {
            get => (bool)GetValue(AlwaysShowUnderlineProperty);
            set => SetValue(AlwaysShowUnderlineProperty, value);
        }

        public string HelperText
        {
            get => (string)GetValue(HelperTextProperty);
            set => SetValue(HelperTextProperty, value);
        }

        public Color HelperTextColor
        {
            get => (Color)GetValue(HelperTextColorProperty);
            set => SetValue(HelperTextColorProperty, value);
        }

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        public Color UnderlineColor
        {
            get => (Color)GetValue(UnderlineColorProperty);
            set => SetValue(UnderlineColorProperty, value);
        }

        public Color CardBackgroundColor
        {
            get => (Color)GetValue(CardBackgroundColorProperty);
            set => SetValue(CardBackgroundColorProperty, value);
        }

        /// <summary>
        /// Focuses the inner entry, which is what takes the typing.
        /// </summary>
        public new bool Focus()
        {
            return entry.Focus();
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var field = (MaterialTextField)bindable;
            if (field.entry.Text != (string)newValue)
            {
                field.entry.Text = (string)newValue;
            }

            // An empty field that gets an empty text shows no change, so no event is raised.
            if (!string.IsNullOrEmpty((string)oldValue) || !string.IsNullOrEmpty((string)newValue))
            {
                field.TextChanged?.Invoke(field, new TextChangedEventArgs((string)oldValue, (string)newValue));
            }
        }

        private void ApplyInputType()
        {
            var inputType = InputType;
            entry.IsPassword = inputType == MaterialTextFieldInputType.Password || inputType == MaterialTextFieldInputType.NumericPassword;
            entry.Keyboard = inputType == MaterialTextFieldInputType.Numeric || inputType == MaterialTextFieldInputType.NumericPassword ? Keyboard.Numeric : Keyboard.Default;
        }

        private void RunReturnCommand()
        {
            var command = ReturnCommand;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
