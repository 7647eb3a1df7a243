/*
 * Empty implementation that MyModule binds to IModuleInterface.
 */
namespace ValleFen.Example.Examples
{
    public class ModuleClass : IModuleInterface
    {
        
    }
}
