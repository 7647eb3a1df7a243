/*
 * Shows three ways to obtain a ManagedDisposable inside a wrapper that owns its resolution scope.
 * The first requests the built-in Managed wrapper directly. The second requests CustomManaged
 * after registering it as a wrapper type. The third calls a factory delegate that builds a Managed
 * wrapper. Every case binds ManagedDisposable to itself with TryDisposeObjects, reads Value to
 * force a resolution, then disposes the wrapper and checks that IsDisposed turns true.
 */
using System;
using ValleFen.Core.Components;
using ValleFen.Example.Infrastructure;
using ValleFen.Infrastructure;
using ValleFen.Interface;

using Should;

namespace ValleFen.Example.Examples
{
    public class ManagedScopeExample : ExampleBase
    {
        public override String Name
        {
            get { return "Managed scope example"; }
        }

        public override void Run()
        {
            this.ManagedWrapperExample();
            this.CustomManagedWrapperExample();
            this.ManagedWrapperWithFactoryExample();
        }

        private void ManagedWrapperExample()
        {
            using (var injector = this.GetInjector())
            {
                injector.Bind<ManagedDisposable>().ToSelf().TryDisposeObjects();

                var managed = injector.Get<Managed<ManagedDisposable>>();

                managed.IsDisposed.ShouldBeFalse();
                managed.Value.ShouldNotBeNull();

                managed.Dispose();
                managed.IsDisposed.ShouldBeTrue();
            }
        }

        private void CustomManagedWrapperExample()
        {
            using (var injector = this.GetInjector())
            {
                // Registers the open generic CustomManaged<> with the wrapper converter, so any
                // closed CustomManaged<T> can be requested like the built-in Managed wrapper.
                injector.Components.BindingActivatorComponent.GetConverter<InjectorWrapperConverter>().InjectorWrapperTypes.Add(typeof(CustomManaged<>));

                injector.Bind<ManagedDisposable>().ToSelf().TryDisposeObjects();

                var managed = injector.Get<CustomManaged<ManagedDisposable>>();

                managed.IsDisposed.ShouldBeFalse();
                managed.Value.ShouldNotBeNull();

                managed.Dispose();
                managed.IsDisposed.ShouldBeTrue();
            }
        }

        private void ManagedWrapperWithFactoryExample()
        {
            using (var injector = this.GetInjector())
            {
                injector.Bind<ManagedDisposable>().ToSelf().TryDisposeObjects();

                // The Func itself is resolved, not an instance; calling it produces the wrapper.
                var factory = injector.Get<Func<Managed<ManagedDisposable>>>();

                // Dispose runs twice here, once explicitly and again when the using block ends.
                using (var managed = factory())
                {
                    managed.IsDisposed.ShouldBeFalse();
                    managed.Value.ShouldNotBeNull();

                    managed.Dispose();
                    managed.IsDisposed.ShouldBeTrue();
                }
            }
        }
    }
}
