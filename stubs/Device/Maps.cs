// Stand-in for Xamarin.Forms.Maps, not served here: a map view that keeps its pins and its visible region (for TkMap).
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// No map is drawn: MoveToRegion sets VisibleRegion at once, and pins are only kept in the
    /// collection.
    /// </summary>
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        private Distance(double meters) { Meters = meters; }

        public double Meters { get; }

        public static Distance FromMeters(double meters) => new Distance(meters);
    }

    public class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public enum PinType
    {
        Generic,
        Place
    }

    public class Pin
    {
        public string Label { get; set; }
        public Position Position { get; set; }
        public PinType Type { get; set; }
    }

    public class Map : View
    {
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
