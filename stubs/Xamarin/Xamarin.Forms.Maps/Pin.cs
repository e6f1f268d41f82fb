// Stand-in for the Xamarin.Forms.Maps library: a pin on the map, and the clicks on its marker and info window.
using System;

namespace Xamarin.Forms.Maps
{
    public class Pin : Element
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), null);

        public static readonly BindableProperty AddressProperty = BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin), null);

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public event EventHandler<PinClickedEventArgs> MarkerClicked;

        public event EventHandler<PinClickedEventArgs> InfoWindowClicked;

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public PinType Type
        {
            get => (PinType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// The user taps the pin's marker. Answers whether the handlers asked to keep the info
        /// window closed.
        /// </summary>
        public bool SendMarkerClick()
        {
            var args = new PinClickedEventArgs();
            MarkerClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }

        /// <summary>
        /// The user taps the pin's info window. Answers whether the handlers asked to close it.
        /// </summary>
        public bool SendInfoWindowClick()
        {
            var args = new PinClickedEventArgs();
            InfoWindowClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public enum PinType
    {
        Generic,
        Place
    }
}
