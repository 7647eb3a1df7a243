/*
 * A module has a name, its injector, and Load, which adds bindings.
 */
namespace ValleFen.Interface.Modules
{
    public interface IInjectorModule
    {
        string Name { get; }

        IInjector Injector { get; set; }

        void Load();
    }
}
