/*
 * Immutable set of four integer profile algorithm parameters, stored as given with no range check.
 * ProfileAlgorithmParamsLimit has same-named Limit properties for three of them.
 */
namespace Lorsavo.OXApi.Types
{
    public class Parameters
    {
        public int MinPeakHeight { get; }
        public int ThresholdValue { get; }
        public int ThresholdType { get; }
        public int MinPeakWidth { get; }

        public Parameters(int minPeakHeight, int thresholdValue, int thresholdType, int minPeakWidth)
        {
            MinPeakHeight = minPeakHeight;
            ThresholdValue = thresholdValue;
            ThresholdType = thresholdType;
            MinPeakWidth = minPeakWidth;
        }
    }
}
