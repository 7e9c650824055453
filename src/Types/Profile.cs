/*
 * Immutable profile of one trigger shot: quality ID, timestamp, precision, X start, and X and Z
 * arrays.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Profile of trigger shot
    /// </summary>
    public class Profile
    {
        /// <summary>
        /// X and Z are stored by reference, and Length is not checked against them. A profile may
        /// therefore carry Length 0 with empty arrays, or arrays whose sizes differ from Length if
        /// the source sends them that way. The fields match IntensityProfile minus the intensity
        /// channel.
        /// </summary>
        public Profile(int qualityId, double timeStamp, int precision, int xStart, int length, int[] x, int[] z)
        {
            QualityId = qualityId;
            TimeStamp = timeStamp;
            Precision = precision;
            XStart = xStart;
            X = x;
            Z = z;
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
        /// X Values of profile
        /// </summary>
        public int[] X { get; }

        /// <summary>
        /// Z Values of profile
        /// </summary>
        public int[] Z { get; }
    }
}
