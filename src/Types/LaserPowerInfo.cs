/*
 * Immutable pair of the unit and the precision used to read laser power factors.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Defines all available laser power (for the Z-output)
    /// </summary>
    public class LaserPowerInfo
    {
        /// <summary>
        /// The constructor takes precision first and unit second, the reverse of the property
        /// declaration order.
        /// </summary>
        public LaserPowerInfo(double factorPrecision, string factorUnit)
        {
            FactorUnit = factorUnit;
            FactorPrecision = factorPrecision;
        }

        /// <summary>
        /// Laser power unit
        /// </summary>
        public string FactorUnit { get; }

        /// <summary>
        /// Precision for interpreting laser power values
        /// </summary>
        public double FactorPrecision { get; }
    }
}
