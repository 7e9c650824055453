/*
 * Immutable name and ID pair, created only inside this assembly through the internal constructor.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Logic identifier for x and z precison
    /// </summary>
    public class PrecisionType
    {
        /// <summary>
        /// The constructor takes the name first and the ID second, the same order as
        /// ProfileAlgorithm's constructor.
        /// </summary>
        internal PrecisionType(string name, int id)
        {
            Name = name;
            Id = id;
        }

        /// <summary>
        /// Name of the used unit value
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Sensor wide unique for x and z precision values. Is used to set the precision for measurement values and profiles
        /// </summary>
        public int Id { get; }
    }
}
