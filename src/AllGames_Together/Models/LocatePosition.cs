/*
 * Holds a position in degrees, with Json.NET writing only the two properties marked for it, and
 * measures the great-circle distance to another position in kilometres by the spherical law of
 * cosines.
 */
using System;
using Newtonsoft.Json;

namespace AllGames_Together.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LocatePosition
    {
        [JsonProperty]
        public double Latitude { get; set; }

        [JsonProperty]
        public double Longtitude { get; set; }

        public LocatePosition()
        {
        }

        public LocatePosition(double latitude, double longtitude)
        {
            Latitude = latitude;
            Longtitude = longtitude;
        }

        public double DistanceTo(LocatePosition other)
        {
            double theta, dist, radLat1, radLat2, radTheta;

            radLat1 = Math.PI * Latitude/180;
            radLat2 = Math.PI * other.Latitude / 180;
            theta = Longtitude - other.Longtitude;
            radTheta = Math.PI * theta / 180;
            // For identical points, rounding can push the argument just above 1, where Acos
            // returns NaN, so it is kept within -1..1.
            dist = Math.Acos(Math.Max(-1, Math.Min(1, Math.Sin(radLat1) * Math.Sin(radLat2) + Math.Cos(radLat1) * Math.Cos(radLat2) * Math.Cos(radTheta))));
            dist = (dist * 180.0) / Math.PI;
            // Each degree of arc is 60 nautical miles and 1.1515 turns those into statute miles,
            // so two points one degree apart on the equator give 69.09 miles, then about 111.19
            // km.
            dist = dist * 60.0 * 1.1515;
            dist *= 1.609344; //Kilometer
            
            return dist;
        }
    }
}
