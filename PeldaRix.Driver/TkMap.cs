/*
 * Places a single labeled pin on the map and centers the view on it, replacing whatever pins were
 * there, unless the first pin already sits at the same spot.
 */
using Xamarin.Forms.Maps;
using System.Linq;

namespace PeldaRix.Driver
{
    public class TkMap : Map
    {
        public void SetSinglePin(double latitude, double longitude, string label)
        {
            var oldPin = this.Pins.FirstOrDefault();

            if (oldPin != null)
            {
                var oldPinLatitude = oldPin.Position.Latitude;
                var oldPinLongitude = oldPin.Position.Longitude;
                // Compares exact doubles, so repeating the first pin's coordinates returns early
                // without touching the pins or the view.
                if (latitude == oldPinLatitude && longitude == oldPinLongitude)
                    return;

                this.Pins.Clear();
            }

            var mapCenter = new Position(latitude, longitude);
            this.Pins.Add(new Pin
            {
                Label = label,
                Position = mapCenter,
                Type = PinType.Place
            });
            // Shows a region with a 2500 m radius around the new pin.
            this.MoveToRegion(MapSpan.FromCenterAndRadius(mapCenter, Distance.FromMeters(2500)));
        }
    }
}
