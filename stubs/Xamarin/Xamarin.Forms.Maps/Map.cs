// Stand-in for the Xamarin.Forms.Maps library: the map view, with its pins and the region it shows.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// Keeps the map's pins and region; adding a pin with no Label throws.
    /// </summary>
    public class Map : View
    {
        public static readonly BindableProperty HasScrollEnabledProperty = BindableProperty.Create(nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);

        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        private readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

        private MapSpan visibleRegion;

        public Map()
        {
            pins.CollectionChanged += OnPinsChanged;
        }

        /// <summary>
        /// The host lists these and clicks one with Pin.SendMarkerClick.
        /// </summary>
        public IList<Pin> Pins => pins;

        public bool HasScrollEnabled
        {
            get => (bool)GetValue(HasScrollEnabledProperty);
            set => SetValue(HasScrollEnabledProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        /// <summary>
        /// The region last moved to; null until the first MoveToRegion.
        /// </summary>
        public MapSpan VisibleRegion
        {
            get => visibleRegion;
            private set
            {
                visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            // Unlike Xamarin.Forms.Maps, whose VisibleRegion follows what the platform renderer
            // reports after a move, this stub sets VisibleRegion at once.
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
        }

        private static void OnPinsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Cast<Pin>().Any(pin => pin.Label == null))
            {
                throw new ArgumentException("Pin must have a Label to be added to a map");
            }
        }
    }
}
