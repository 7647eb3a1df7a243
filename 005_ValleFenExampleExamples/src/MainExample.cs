/*
 * Runs a series of assertion-based demonstrations, each against a fresh injector from GetInjector.
 * They cover how bindings pick an implementation, how each built-in scope and the default-scope
 * setting decide whether Get returns the same instance, how a custom lifecycle controls reuse, and
 * how several bindings of one type resolve as a collection. Each scenario disposes its injector
 * through a using block, so no binding carries into the next. The Should assertions throw on the
 * first mismatch, which ends Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValleFen.Example.Infrastructure;
using ValleFen.Interface;
using ValleFen.Scope;

using Should;

namespace ValleFen.Example.Examples
{
    public class MainExample : ExampleBase
    {
        public override string Name
        {
            get { return "Main example"; }
        }

        public override void Run()
        {
            this.BindingTypeExample();
            this.BaseScopeExample();
            this.SettingScopeExample();
            this.CustomScopeExample();

            this.ResolveCollection();
        }

        private void BaseScopeExample()
        {
            #region Transient scope

            using (var injector = this.GetInjector())
            {
                injector.Bind<ITest>().To<Test>().InTransientScope();

                var first = injector.Get<ITest>();
                var second = injector.Get<ITest>();

                // Test does not override Equals, so ShouldEqual and ShouldNotEqual compare
                // references. Transient scope is expected to build a new Test on every Get, child
                // injector included.
                first.ShouldNotEqual(second);

                var child = injector.CreateChild();
                var childResult = child.Get<ITest>();
                first.ShouldNotEqual(childResult);
                second.ShouldNotEqual(childResult);
            }

            #endregion

            #region Singleton scope

            using (var injector = this.GetInjector())
            {
                injector.Bind<ITest>().To<Test>().InSingletonScope();

                var first = injector.Get<ITest>();
                var second = injector.Get<ITest>();

                first.ShouldEqual(second);

                // The child is expected to return the same instance the parent cached for the
                // singleton binding.
                var child = injector.CreateChild();
                var childResult = child.Get<ITest>();
                first.ShouldEqual(childResult);
                second.ShouldEqual(childResult);
            }

            #endregion

            #region Thread scope

            using (var injector = this.GetInjector())
            {
                injector.Bind<ITest>().To<Test>().InThreadScope();

                var test = injector.Get<ITest>();
                var secondGetTest = injector.Get<ITest>();

                test.ShouldEqual(secondGetTest);

                // The task is meant to run on a pool thread, where the thread scope should hand
                // out a separate instance. Wait keeps the check inside the injector's lifetime and
                // rethrows an assertion failure wrapped in an AggregateException.
                Task.Factory.StartNew(
                    () =>
                    {
                        var threadTest = injector.Get<ITest>();

                        threadTest.ShouldNotEqual(test);
                    }).Wait();
            }

            #endregion

            #region Unit of work scope

            using (var injector = this.GetInjector())
            {
                injector.Bind<ITest>().To<Test>().InUnitOfWorkScope();

                var test = injector.Get<ITest>();
                var secondGetTest = injector.Get<ITest>();

                test.ShouldEqual(secondGetTest);

                // A child injector is expected to start its own unit of work, so its instance
                // differs from the one the parent shares. The using disposes the child before the
                // parent.
                using (var childInjector = injector.CreateChild())
                {
                    var childTest = childInjector.Get<ITest>();

                    test.ShouldNotEqual(childTest);
                    secondGetTest.ShouldNotEqual(childTest);
                }
            }

            #endregion

            #region Managed scope

            using (var injector = this.GetInjector())
            {
                injector.Bind<ITest>().To<Test>().InManagedScope();

                // Instances are shared within one managed scope and kept separate between scopes,
                // even when the second scope is opened inside the first one's using.
                using (var managedScope = injector.CreateManagedScope())
                {
                    var test = managedScope.Get<ITest>();
                    var secondGetTest = managedScope.Get<ITest>();

                    test.ShouldEqual(secondGetTest);

                    using (var secondManagedScope = injector.CreateManagedScope())
                    {
                        var managedScopeTest = secondManagedScope.Get<ITest>();
                        var secondGetManagedScopeTest = secondManagedScope.Get<ITest>();

                        managedScopeTest.ShouldEqual(secondGetManagedScopeTest);
                        test.ShouldNotEqual(managedScopeTest);
                    }
                }
            }

            #endregion

            #region Weak reference scope

            using (var injector = this.GetInjector())
            {
                injector.Bind<ITest>().To<Test>().InWeakReferenceScope();

                var test = injector.Get<ITest>();
                var secondGetTest = injector.Get<ITest>();

                test.ShouldEqual(secondGetTest);

                // Only the Guid is kept, so no strong reference to the instance remains. Collect,
                // then wait for finalizers, then collect again, so that objects freed during
                // finalization are reclaimed as well. The next Get is then expected to build a new
                // Test with a different Id.
                var oldId = test.Id;
                test = null;
                secondGetTest = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                injector.Get<ITest>().Id.ShouldNotEqual(oldId);
            }

            #endregion
        }

        private void SettingScopeExample()
        {
            using (var injector = this.GetInjector())
            {
                // No scope call follows this Bind, so the assertions below show the binding
                // falling back to the lifecycle this factory builds.
                injector.Settings.DefaultScopeLifecycleFactory = () => new TransientScopeLifecycle();
                injector.Bind<ITest>().To<Test>();

                var first = injector.Get<ITest>();
                var second = injector.Get<ITest>();

                first.ShouldNotEqual(second);

                var child = injector.CreateChild();
                var childResult = child.Get<ITest>();
                first.ShouldNotEqual(childResult);
                second.ShouldNotEqual(childResult);
            }

            using (var injector = this.GetInjector())
            {
                injector.Settings.DefaultScopeLifecycleFactory = () => new SingletonScopeLifecycle();
                injector.Bind<ITest>().To<Test>();

                var first = injector.Get<ITest>();
                var second = injector.Get<ITest>();

                first.ShouldEqual(second);

                var child = injector.CreateChild();
                var childResult = child.Get<ITest>();
                first.ShouldEqual(childResult);
                second.ShouldEqual(childResult);
            }
        }

        private void CustomScopeExample()
        {
            using (var injector = this.GetInjector())
            {
                // CreateNewObject is false, so the lifecycle caches the first resolved Test and
                // returns it again. Setting it to true later makes the next Get resolve a fresh
                // instance and overwrite the cache.
                var customScopeLifecycle = new TestScopeLifecycle();

                injector.Bind<ITest>().To<Test>().InScope(customScopeLifecycle);
                customScopeLifecycle.CreateNewObject = false;

                var first = injector.Get<ITest>();
                var second = injector.Get<ITest>();

                first.ShouldEqual(second);

                customScopeLifecycle.CreateNewObject = true;
                // This Get resolves a new instance because CreateNewObject is now true. The
                // variable second still holds the old one, so the two differ.
                first = injector.Get<ITest>();

                first.ShouldNotEqual(second);
            }
        }

        private void BindingTypeExample()
        {
            Test resolveTest;

            using (var injector = this.GetInjector())
            {
                // No binding for Test is registered here; the concrete class is expected to
                // resolve without one.
                resolveTest = injector.Get<Test>();
                resolveTest.ShouldNotBeNull();
            }

            ITest resolveInterface;

            using (var injector = this.GetInjector())
            {
                injector.Bind<ITest>().To<Test>();
                resolveInterface = injector.Get<ITest>();

                resolveInterface.ShouldNotBeNull();
            }

            ITest resolveMethod;

            using (var injector = this.GetInjector())
            {
                var method = new Test();
                // The delegate ignores its context and returns the captured object, so Get yields
                // that exact instance.
                injector.Bind<ITest>().ToMethod<Test>(context => method);
                resolveMethod = injector.Get<ITest>();

                resolveMethod.ShouldEqual(method);
            }

            using (var injector = this.GetInjector())
            {
                var constant = new Test();
                injector.Bind<ITest>().ToConstant<Test>(constant);
                ITest resolveConstant = injector.Get<ITest>();

                resolveConstant.ShouldEqual(constant);
            }
        }

        private void ResolveCollection()
        {
            using (var injector = this.GetInjector())
            {
                // Two bindings of the same service type. A request for a List, ICollection, IList
                // or IEnumerable of String is expected to gather both values.
                injector.Bind<String>().ToConstant("Test1");
                injector.Bind<String>().ToConstant("Test2");

                var resolveList = injector.Get<List<String>>();

                resolveList.Count.ShouldEqual(2);

                resolveList.ShouldContain("Test1");
                resolveList.ShouldContain("Test2");

                // ToList copies each interface result into a List, so the same variable and checks
                // can be reused.
                resolveList = injector.Get<ICollection<String>>().ToList();
                resolveList.Count.ShouldEqual(2);

                resolveList.ShouldContain("Test1");
                resolveList.ShouldContain("Test2");

                resolveList = injector.Get<IList<String>>().ToList();
                resolveList.Count.ShouldEqual(2);

                resolveList.ShouldContain("Test1");
                resolveList.ShouldContain("Test2");

                resolveList = injector.Get<IEnumerable<String>>().ToList();
                resolveList.Count.ShouldEqual(2);

                resolveList.ShouldContain("Test1");
                resolveList.ShouldContain("Test2");
            }
        }
    }
}
