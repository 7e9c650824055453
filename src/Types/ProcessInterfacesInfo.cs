/*
 * Immutable wrapper around the sensor's ProcessInterface array. The array is stored by reference,
 * not copied, so the caller's changes remain visible.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// List of possible interfaces of the sensor
    /// </summary>
    public class ProcessInterfacesInfo
    {
        public ProcessInterfacesInfo(ProcessInterface[] processInterfaces)
        {
            ProcessInterfaces = processInterfaces;
        }

        /// <summary>
        /// All available process interfaces of the sensor
        /// </summary>
        public ProcessInterface[] ProcessInterfaces { get; }
    }
}
