/*
 * Immutable pair of a trigger option ID and its name. The constructor takes the ID first, and both
 * values are stored exactly as passed.
 */
namespace Lorsavo.OXApi.Types
{
    public class TriggerOption
    {
        public TriggerOption(int id, string name)
        {
            Name = name;
            Id = id;
        }

        /// <summary>
        /// Description of trigger option 
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The device wide unique trigger option id of a mode
        /// </summary>
        public int Id { get; }
    }
}
