/*
 * Immutable measuring field setting made of left and right X limits plus an offset and a height.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Defines the height of measuring field in relation to a sensor part at a specific offset.
    /// </summary>
    public class FieldOfView
    {
        /// <summary>
        /// All four doubles are stored as given, without range checks. FieldOfViewLimits carries
        /// the matching bounds. For example, LimitLeft -20 and LimitRight 30 give a width of 50,
        /// which is below a MinWidth of 60.
        /// </summary>
        public FieldOfView(double limitLeft, double limitRight, double offset, double height)
        {
            LimitLeft = limitLeft;
            LimitRight = limitRight;
            Offset = offset;
            Height = height;
        }

        /// <summary>
        /// The left measuring field limit in sensor coordinates
        /// </summary>
        public double LimitLeft { get; }

        /// <summary>
        /// The right measuring field limit in sensor coordinates
        /// </summary>
        public double LimitRight { get; }

        /// <summary>
        /// Minimum measuring field in X (Defines the Minimum value for MeasuringFieldHeight and is always defined in sensor coordinates. 
        /// If the value is set to zero, the basic configuration is used.)
        /// </summary>
        public double Offset { get; }

        /// <summary>
        /// Z height (Represents the maximum Z height of the measuring field with the current range between the minimum and maximum value. 
        /// If the value is set to zero, the basic configuration is used.)
        /// </summary>
        public double Height { get; }
    }
}
