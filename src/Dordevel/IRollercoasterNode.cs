/*
 * Declares an empty interface with no members in the Dordevel namespace.
 */
namespace Dordevel
{
    public interface IRollercoasterNode
    {
    }
}
