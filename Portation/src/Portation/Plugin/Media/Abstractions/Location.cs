using System;
namespace Portation.Plugin.Media.Abstractions
{
    /// <summary>
    /// Represents geo-spacial location information from GPS.
    /// </summary>
    public class Location
    {
        /// <summary>
        /// Latitude.
        /// </summary>
        public double Latitude
        {
            // No range checks are made. An unset coordinate stays 0, which looks the same as a
            // real zero reading.
            get; set;
        }

        /// <summary>
        /// Longitude.
        /// </summary>
        public double Longitude
        {
            get; set;
        }

        /// <summary>
        /// Altitude.
        /// </summary>
        public double Altitude
        {
            get; set;
        }

        /// <summary>
        /// Accuracy
        /// </summary>
        public double HorizontalAccuracy
        {
            get; set;
        }

        /// <summary>
        /// Speed.
        /// </summary>
        public double Speed
        {
            get; set;
        }

        /// <summary>
        /// Heading.
        /// </summary>
        public double Direction
        {
            get; set;
        }

        /// <summary>
        /// Timestamp.
        /// </summary>
        public System.DateTime Timestamp
        {
            // Stays default(DateTime) until assigned; its Kind is whatever the caller supplies.
            get; set;
        }
    }
}
