using ValleFen.Interface;
using ValleFen.Interface.Components;
using ValleFen.Interface.Infrastructure;
using ValleFen.Interface.Modules;

namespace ValleFen.Core
{
    /// <summary>
    /// A set of bindings and components; the bindings it makes in Load go away with Unload.
    /// </summary>
    public abstract class InjectorModule : IInjectorModule
    {
        public IInjector Injector { get; set; }

        public virtual string Name
        {
            get { return GetType().FullName; }
        }

        public abstract void Load();

        protected IBindingToSyntax<T> Bind<T>()
        {
            return Injector.Bind<T>();
        }

        protected void AddComponent(IComponent component)
        {
            Injector.Components.Add(component);
        }
    }
}
