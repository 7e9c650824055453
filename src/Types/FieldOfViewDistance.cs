/*
 * Immutable value holding the X limits and the Z near and far bounds of the measuring field.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Contains the measurement distance with the field of view
    /// </summary>
    public class FieldOfViewDistance
    {
        /// <summary>
        /// The constructor stores the four values unchanged. It does not check that LimitLeft is
        /// below LimitRight or that Near is below Far, so a caller that needs ordered bounds must
        /// check them itself.
        /// </summary>
        public FieldOfViewDistance(double limitLeft, double limitRight, double near, double far)
        {
            LimitLeft = limitLeft;
            LimitRight = limitRight;
            Near = near;

            Far = far;
        }

        /// <summary>
        /// X start in sensor coordinates with the current precision and unit. Can be 0 if the sensor is mounted 
        /// exactly perpendicular to the X-axis and directly above the X-axis
        /// </summary>
        public double LimitLeft { get; }

        /// <summary>
        /// X end in sensor coordinates with the current precision and unit. Can be 0 if the sensor is mounted 
        /// exactly perpendicular to the X-axis and directly above the X-axis
        /// </summary>
        public double LimitRight { get; }

        /// <summary>
        /// Z start in sensor coordinates with the current precision and unit
        /// </summary>
        public double Near { get; }

        /// <summary>
        /// Z end in sensor coordinates with the current precision and unit
        /// </summary>
        public double Far { get; }
    }
}
