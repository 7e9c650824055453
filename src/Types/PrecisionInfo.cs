/*
 * Immutable list of the precision types a sensor offers, each a PrecisionType with a name and an
 * ID.
 */
namespace Lorsavo.OXApi.Types
{

    /// <summary>
    /// Contains all possible precision types for x and z values of a sensor profile or measurement value 
    /// The supported precision types are identified by a name, for example "30/10". "30" is the unit of the 
    /// x-value: millimetres. "10" is the unit of the z value; hundredths of a millimetre. The sensor provides 
    /// these values in different profiles, and measurement value list transmissions; for a detailed 
    /// explanation, see the sensor data format descriptions. The selected precision type is valid for all 
    /// sensor profiles, measurement values and for values returned to Get... requests. It is not the 
    /// precision of the sensor. The sensor always measures and outputs the data with its "natural" precision.
    /// </summary>
    public class PrecisionInfo
    {
        /// <summary>
        /// The array is kept by reference. To select a precision, find the entry whose Name
        /// matches, for example "30/10", and pass on its Id.
        /// </summary>
        public PrecisionInfo(PrecisionType[] precisionInfos)
        {
            PrecisionInfos = precisionInfos;
        }

        /// <summary>
        /// Precision values for x and z
        /// </summary>
        public PrecisionType[] PrecisionInfos { get; }
    }
}
