/*
 * Immutable profile transmission limits: the maximum profile length and the X and Z unit strings.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Sensor specific information about data transmission
    /// </summary>
    public class ProfileInfo
    {
        /// <summary>
        /// MaxLength is stored without a sign check, so zero or negative values pass through
        /// unchanged.
        /// </summary>
        public ProfileInfo(int maxLength, string xUnit, string zUnit)
        {
            MaxLength = maxLength;
            XUnit = xUnit;
            ZUnit = zUnit;
        }

        /// <summary>
        /// Maximum length of profile
        /// </summary>
        public int MaxLength { get; }

        /// <summary>
        /// Profile X (lateral) unit
        /// </summary>
        public string XUnit { get; }

        /// <summary>
        /// Profile Z (height) unit
        /// </summary>
        public string ZUnit { get; }
    }
}
