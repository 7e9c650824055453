/*
 * Immutable unit and precision information for the measuring field's axes.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Providing information about the measuring field X and Z units and precision.
    /// </summary>
    public class FieldOfViewInfo
    {
        /// <summary>
        /// All four values are stored as given. Units are free-form strings and precisions are
        /// integers, with no check between them.
        /// </summary>
        public FieldOfViewInfo(string xUnit, string yUnit, int xPrecision, int zPrecision)
        {
            XUnit = xUnit;
            YUnit = yUnit;
            XPrecision = xPrecision;
            ZPrecision = zPrecision;
        }

        /// <summary>
        /// X unit
        /// </summary>
        public string XUnit { get; }

        /// <summary>
        /// Z unit
        /// </summary>
        public string YUnit { get; }

        /// <summary>
        /// X precision
        /// </summary>
        public int XPrecision { get; }

        /// <summary>
        /// Z precision
        /// </summary>
        public int ZPrecision { get; }
    }
}
