/*
 * Immutable trigger mode with its ID, its name and the IDs of the options it supports.
 */
namespace Lorsavo.OXApi.Types
{
    public class TriggerMode
    {
        /// <summary>
        /// The constructor takes the ID first, while the properties declare Name first. Options is
        /// kept by reference and holds plain integer IDs, whose names are found in
        /// TriggerInfo.TriggerOptions.
        /// </summary>
        public TriggerMode(int id, string name, int[] options)
        {
            Name = name;
            Id = id;
            Options = options;
        }

        /// <summary>
        /// Description of trigger mode 
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The device wide unique trigger mode id 
        /// </summary>
        public int Id { get; }

        /// <summary>
        /// List of supported options for this mode. If list is empty it indicates that the specific mode has no additional option
        /// so the option parameter in a request shall be set to zero.
        /// </summary>
        public int[] Options { get; }
    }
}
