/*
 * Immutable X/Z coordinate pair of doubles. Because it is a class without an equality override,
 * two points with equal coordinates are distinct objects and compare unequal with ==.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Representation of a x/z coordinate
    /// </summary>
    public class Point
    {
        /// <summary>
        /// The x value
        /// </summary>
        public double X { get; }

        /// <summary>
        /// The z value
        /// </summary>
        public double Z { get; }

        public Point(double x, double z)
        {
            X = x;
            Z = z;
        }
    }
}
