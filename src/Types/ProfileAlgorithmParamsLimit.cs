/*
 * Immutable bundle of bounds for one algorithm's parameters. Peak height, threshold value and peak
 * width each get a Limit, while the allowed threshold types come as an array kept by reference.
 */
namespace Lorsavo.OXApi.Types
{
    public class ProfileAlgorithmParamsLimit
    {
        public Limit MinPeakHeight { get; }
        public Limit ThresholdValue { get; }
        public ProfileAlgorithmThresholdType[] ThresholdTypes { get; }
        public Limit MinPeakWidth { get; }

        public ProfileAlgorithmParamsLimit(Limit minPeakHeight, Limit thresholdValue, ProfileAlgorithmThresholdType[] thresholdTypes, Limit minPeakWidth)
        {
            MinPeakHeight = minPeakHeight;
            ThresholdValue = thresholdValue;
            ThresholdTypes = thresholdTypes;
            MinPeakWidth = minPeakWidth;
        }
    }
}
