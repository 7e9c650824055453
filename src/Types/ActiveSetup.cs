/*
 * Immutable report of which setup number is loaded in working memory and whether it matches
 * non-volatile memory.
 */
namespace Lorsavo.OXApi.Types
{
    /// <summary>
    /// Returns the active setup, which is loaded in the sensors working memory
    /// </summary>
    public class ActiveSetup
    {
        /// <summary>
        /// Both values are stored exactly as passed, and no range is enforced on the setup number.
        /// </summary>
        public ActiveSetup(int number, bool saved)
        {
            Number = number;
            Saved = saved;
        }

        /// <summary>
        /// Active settings in working memory, defining the setup number
        /// </summary>
        public int Number { get; }

        /// <summary>
        /// Flag indicating that the configuration of the active settings in the working memory 
        /// match with non-volatile memory
        /// </summary>
        public bool Saved { get; }
    }
}
