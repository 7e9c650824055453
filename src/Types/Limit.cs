/*
 * Immutable integer minimum and maximum pair. The constructor does not check their order.
 */
namespace Lorsavo.OXApi.Types
{
    public class Limit
    {
        public int Minimum { get; }

        public int Maximum { get; }

        public Limit(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }
    }
}
