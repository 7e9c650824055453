/*
 * Immutable wrapper around the available ZAxisDefinition entries. The given array is stored by
 * reference without copying it.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Defines the available settings for reference position added to Z value
    /// </summary>
    public class AxesInfo
    {
        /// <summary>
        /// Available settings for reference position added to Z value
        /// </summary>
        public ZAxisDefinition[] ZAxisDefinitions { get; }

        public AxesInfo(ZAxisDefinition[] definitions)
        {
            ZAxisDefinitions = definitions;
        }
    }
}
