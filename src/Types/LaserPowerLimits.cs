/*
 * Immutable range and list of allowed laser power factors.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Limits for available predefined laser power
    /// </summary>
    public class LaserPowerLimits
    {
        /// <summary>
        /// Values are stored unchanged. Nothing checks that MinFactor does not exceed MaxFactor, or
        /// that each predefined factor lies inside that range. The array is kept by reference, so
        /// later changes by the caller show through PredefinedFactors.
        /// </summary>
        public LaserPowerLimits(double minFactor, double maxFactor, double[] predefinedFactors)
        {
            MaxFactor = maxFactor;
            MinFactor = minFactor;
            PredefinedFactors = predefinedFactors;
        }

        /// <summary>
        /// Maximum laser power (factor dependent on configured precision, e.g. for 30/10 the value of 300 equals 30.0 )
        /// </summary>
        public double MaxFactor { get; }

        /// <summary>
        /// Minimum laser power (factor dependent on configured precision, e.g. for 30/10 the value of 300 equals 30.0 )
        /// </summary>
        public double MinFactor { get; }

        /// <summary>
        /// 	Valid predefined values for laser power
        /// </summary>
        public double[] PredefinedFactors { get; }
    }
}
