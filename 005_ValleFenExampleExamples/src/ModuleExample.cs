/*
 * Checks that a module's bindings appear when it is loaded and disappear once it is unloaded. In
 * the first case MyModule is passed to GetInjector and unloaded by name. In the second it is
 * auto-loaded through a marker attribute and unloaded by type.
 */
using System;
using ValleFen.Example.Infrastructure;
using ValleFen.Exceptions;
using ValleFen.Interface;

using Should;

namespace ValleFen.Example.Examples
{
    public class ModuleExample : ExampleBase
    {
        public override String Name
        {
            get { return "Module example"; }
        }

        public override void Run()
        {
            this.LoadAndUnloadModule();
            this.AutoLoadModule();
        }

        private void LoadAndUnloadModule()
        {
            using (var injector = this.GetInjector(null, new MyModule()))
            {
                var result = injector.Get<IModuleInterface>();

                result.ShouldNotBeNull();

                // The string must match MyModule.Name.
                injector.Unload("MyModule");

                this.ShouldThrow<BindingNotFoundException>(() => injector.Get<IModuleInterface>());
            }
        }

        private void AutoLoadModule()
        {
            // MyModule carries [Serializable], so choosing that attribute makes the injector load
            // it without it being passed in.
            var type = typeof(SerializableAttribute);

            using (var injector = this.GetInjector())
            {
                injector.Settings.AttributeForAutoLoadModule = type;

                var result = injector.Get<IModuleInterface>();

                result.ShouldNotBeNull();

                injector.Unload(typeof(MyModule));

                this.ShouldThrow<BindingNotFoundException>(() => injector.Get<IModuleInterface>());
            }
        }
    }
}
