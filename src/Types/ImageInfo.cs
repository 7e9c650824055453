/*
 * Immutable camera chip limits: the full height and width plus the largest allowed region of
 * interest.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Contains sensor specific limits of the image sensor 
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// The constructor takes height before width. MaxROIPixels is a pixel count, so a 100 by 50
        /// region uses 5000 pixels and fits only when the limit is at least 5000.
        /// </summary>
        public ImageInfo(int sensorHeight, int sensorWidth, int maxRoiPixels)
        {
            SensorHeight = sensorHeight;
            SensorWidth = sensorWidth;
            MaxROIPixels = maxRoiPixels;
        }

        /// <summary>
        /// Height of sensor in pixels
        /// </summary>
        public int SensorHeight { get; }

        /// <summary>
        /// Width of sensor in pixels
        /// </summary>
        public int SensorWidth { get; }

        /// <summary>
        /// Maximum size of image in pixels
        /// </summary>
        public int MaxROIPixels { get; }
    }
}
