/*
 * Immutable sensor identity: type, serial number, vendor, aggregate version and one combined
 * software version string, created only inside this assembly.
 */
using System;

namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Defines the type information of the sensor
    /// </summary>
    public class SensorInfo
    {
        /// <summary>
        /// SoftwareVersion joins the three firmware versions with fixed prefixes, and the
        /// individual parts are not kept. For example, "1.2", "3.4" and "5.6" give
        /// "I:1.2,M:3.4,L:5.6". A null part concatenates as an empty string, so all-null input
        /// yields "I:,M:,L:".
        /// </summary>
        internal SensorInfo(string type, string serialNumber, string vendorName,
            string aggregateVersion, string versionIfc, string versionMc, string versionLc)
        {
            Type = type;
            SerialNumber = serialNumber;
            VendorName = vendorName;
            AggregateVersion = aggregateVersion;
            SoftwareVersion = "I:" + versionIfc + ",M:" + versionMc + ",L:" + versionLc;
        }

        /// <summary>
        /// Sensor type
        /// </summary>
        public string Type { get; }

        /// <summary>
        /// Serial number of the sensor
        /// </summary>
        public string SerialNumber { get; }

        /// <summary>
        /// Name of the sensor vendor
        /// Only used for intelligent sensors
        /// </summary>
        public string VendorName { get; }

        /// <summary>
        /// Aggregate version (hardware function group) number of the sensor
        /// Only used for intelligent sensors
        /// </summary>
        public string AggregateVersion { get; }

        /// <summary>
        /// Software version of the sensor
        /// In a MultiScan System the concatenation of all firmware versions is returned
        /// </summary>
        public string SoftwareVersion { get; }
    }
}
