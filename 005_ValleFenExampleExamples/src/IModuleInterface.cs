/*
 * Empty interface with no members, in the examples' namespace.
 */
namespace ValleFen.Example.Examples
{
    public interface IModuleInterface
    {
    }
}
