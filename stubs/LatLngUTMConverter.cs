// Replacement for Oware's LatLngUTMConverter, which no registry here serves. It holds only what the
// plug-in calls and hands the conversion on to ProjNET's WGS 84 UTM zones.
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Oware
{
    public class LatLng
    {
        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    public class LatLngUTMConverter
    {
        /// <summary>Only the "WGS 84" datum, the one the plug-in names, is converted.</summary>
        public LatLngUTMConverter(string datumName)
        {
        }

        /// <summary>
        /// The band letters N to X lie in the northern hemisphere, the others in the southern.
        /// </summary>
        public LatLng convertUtmToLatLng(double UTMEasting, double UTMNorthing, int UTMZoneNumber, string UTMZoneLetter)
        {
            bool north = char.ToUpperInvariant(UTMZoneLetter[0]) >= 'N';
            var transform = new CoordinateTransformationFactory().CreateFromCoordinateSystems(
                ProjectedCoordinateSystem.WGS84_UTM(UTMZoneNumber, north), GeographicCoordinateSystem.WGS84);
            double[] lngLat = transform.MathTransform.Transform(new[] { UTMEasting, UTMNorthing });
            return new LatLng { Lat = lngLat[1], Lng = lngLat[0] };
        }
    }
}
