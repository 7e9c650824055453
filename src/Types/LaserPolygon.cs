/*
 * Immutable holder for two Point arrays in sensor coordinates: the operating polygon and the
 * distance points.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Contains x/z laser polygon points in which the laser is operating
    /// </summary>
    public class LaserPolygon
    {
        /// <summary>
        /// Defines the X/Z coordinates in sensor coordinates [mm] in which the laser of the device is operating. 
        /// The first polygon point indicates the Z coordinate at mid-measuring range (X=KL+MW/2=0) and consequently, 
        /// defines the "reference" point for the Z axis.
        /// </summary>
        public Point[] Points { get; }

        /// <summary>
        /// Defines the unidirectional distance X coordinates in sensor coordinates [mm]
        /// </summary>
        public Point[] Distances { get; }

        /// <summary>
        /// Both arrays are stored by reference. Points[0] serves as the Z reference, so an empty
        /// Points array leaves no reference point and reading index 0 would throw.
        /// </summary>
        public LaserPolygon(Point[] points, Point[] distances)
        {
            Points = points;
            Distances = distances;
        }
    }
}
