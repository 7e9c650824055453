/*
 * Immutable profile with X, Z and intensity channels plus quality ID, timestamp, precision and X
 * start.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// A grayscale image representing the transmitted laser lines
    /// </summary>
    public class IntensityProfile
    {
        public IntensityProfile(int qualityId, double timeStamp, int precision, int xStart, int length, int[] x, int[] z, int[] i)
        {
            QualityId = qualityId;
            TimeStamp = timeStamp;
            Precision = precision;
            XStart = xStart;
            X = x;
            Z = z;
            I = i;
            Length = length;
        }

        /// <summary>
        /// ID of quality value
        /// </summary>
        public int QualityId { get; }

        /// <summary>
        /// Measurement ticket (as reference to receive single profile)
        /// </summary>
        public double TimeStamp { get; }

        /// <summary>
        /// 	Precision value for values in all channels
        /// </summary>
        public int Precision { get; }

        /// <summary>
        /// 	X start value
        /// </summary>
        public int XStart { get; }
        /// <summary>
        /// 	Length of each channel
        /// </summary>
        public int Length { get; }

        /// <summary>
        /// X profile with rows defining the X axis
        /// </summary>
        public int[] X { get; }

        /// <summary>
        /// Z profile with rows defining the Z axis
        /// </summary>
        public int[] Z { get; }

        /// <summary>
        /// Intensity profile, which defines the grayscale scaling of the laser line
        /// </summary>
        public int[] I { get; }
    }
}
