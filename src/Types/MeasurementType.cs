/*
 * Immutable description of one transmittable measurement value: its tool or mode, name, unit,
 * precision and value range.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// 	Defines one measurement value for transmission
    /// </summary>
    public class MeasurementType
    {
        /// <summary>
        /// All eight values are stored exactly as given. Strings may be null or empty, and the
        /// range is not checked, so Minimum can exceed Maximum if the source supplies them that
        /// way. ToolId is an integer, while Precision, Minimum and Maximum are doubles.
        /// </summary>
        public MeasurementType(int toolId, string mode, string tool, string name, string unit, double precision, double minimum, double maximum)
        {
            ToolId = toolId;
            Mode = mode;
            Tool = tool;
            Name = name;
            Unit = unit;
            Precision = precision;
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// ID of tool or mode
        /// </summary>
        public int ToolId { get; }

        /// <summary>
        /// Name (ID) of mode
        /// </summary>
        public string Mode { get; }

        /// <summary>
        /// Name (ID) of tool
        /// </summary>
        public string Tool { get; }

        /// <summary>
        /// 	Name of measurement value
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Unit of measurement value
        /// </summary>
        public string Unit { get; }

        /// <summary>
        /// precision of measurement value
        /// </summary>
        public double Precision { get; }

        /// <summary>
        /// Minimal possible measurement value
        /// </summary>
        public double Minimum { get; }

        /// <summary>
        /// Maximum possible measurement value
        /// </summary>
        public double Maximum { get; }
    }
}
