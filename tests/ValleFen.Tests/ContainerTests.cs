/*
 * Tests the DordelixInjector container. They run the examples in this process and the example
 * program as a separate mono process, check lookups that have no binding, conditional bindings,
 * disposal by scope, and a child injector that has components of its own. Each test makes its own
 * injector inside using, so bindings do not carry over from one test to another. OnOwnThread runs
 * a body on a new thread and throws its exception again on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using CommonUtils.Infrastructure;
using CommonUtils.Interface;
using CommonUtils.Service;
using IISHostedService.Service;
using ValleFen.Example.Examples;
using ValleFen.Exceptions;
using ValleFen.Infrastructure;
using ValleFen.Core.Components;
using Xunit;

namespace ValleFen.Tests
{
    public class ContainerTests
    {
        /// <summary>
        /// xunit runs tests on pool threads, where Task.Wait runs a new task inline; the thread
        /// scope example needs the task on another thread, as in the example program.
        /// </summary>
        private static void OnOwnThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            });
            thread.Start();
            // Join comes before error is read, so the other thread has finished writing it.
            thread.Join();

            if (error != null)
            {
                // ExceptionDispatchInfo keeps the original stack trace, so xunit reports where the
                // example failed rather than this line.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        [Fact]
        public void MainExampleBindsScopesAndCollects()
        {
            OnOwnThread(() => new MainExample().Run());
        }

        [Fact]
        public void ModuleExampleLoadsUnloadsAndAutoLoads()
        {
            new ModuleExample().Run();
        }

        [Fact]
        public void ManagedScopeExampleWrapsAndFactories()
        {
            new ManagedScopeExample().Run();
        }

        [Fact]
        public void ExampleProgramRunsEveryExample()
        {
            // The example executable must sit next to the test assembly, because it is run under
            // mono from the test output folder.
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValleFen.Example.exe"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            using (var process = Process.Start(start))
            {
                // The output is read to the end before WaitForExit, so the child cannot block on a
                // full output pipe.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                Assert.Equal(0, process.ExitCode);
                // The lines are sorted before the comparison, so the examples may print in any
                // order. Each of the three lines must still appear exactly once, and nothing else
                // may be printed.
                Assert.Equal(
                    new[] { "Main example: passed", "Managed scope example: passed", "Module example: passed" },
                    output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(line => line));
            }
        }

        [Fact]
        public void UnboundServicesAndUnresolvableConstructorsThrow()
        {
            using (var injector = new DordelixInjector())
            {
                Assert.Throws<BindingNotFoundException>(() => injector.Get<ITimeService>());
                // A concrete class without a binding is still refused here, because its
                // constructor needs an ILogWriter and none is bound yet. Once one is bound, the
                // next Get succeeds.
                Assert.Throws<BindingNotFoundException>(() => injector.Get<LogMessageInspector>());

                injector.Bind<ILogWriter>().To<EmptyLogWriter>();
                Assert.NotNull(injector.Get<LogMessageInspector>());
            }
        }

        [Fact]
        public void ConditionsChooseAmongBindings()
        {
            using (var injector = new DordelixInjector())
            {
                // The constant applies only when ITest is injected into Holder. The second binding
                // applies only when there is no target type, as for a direct Get. So Holder always
                // receives the one constant, while Get<ITest> receives a new Test.
                injector.Bind<ITest>().ToConstant(new Test()).WhenInto<Holder>();
                injector.Bind<ITest>().To<Test>().When(context => context.TargetType == null);

                var holder = injector.Get<Holder>();
                Assert.NotSame(holder.Test, injector.Get<ITest>());
                Assert.Same(holder.Test, injector.Get<Holder>().Test);
                // The list is expected to hold exactly one element, and not the constant, so only
                // the binding for a direct request serves it.
                Assert.NotSame(holder.Test, Assert.Single(injector.Get<IList<ITest>>()));
            }
        }

        public class Holder
        {
            public Holder(ITest test)
            {
                Test = test;
            }

            public ITest Test { get; private set; }
        }

        [Fact]
        public void ScopesDisposeOnlyObjectsBoundToBeDisposed()
        {
            // Declared outside the using block, so their state can be checked after the injector
            // has been disposed.
            ManagedDisposable singleton, kept;
            using (var injector = new DordelixInjector())
            {
                // The managed scope ties the object to the Managed<T> wrapper returned below, and
                // TryDisposeObjects lets the scope dispose it.
                injector.Bind<ManagedDisposable>().ToSelf().InManagedScope().TryDisposeObjects();
                injector.Bind<IDisposable>().To<ManagedDisposable>().InSingletonScope().TryDisposeObjects();
                injector.Bind<Test>().ToSelf().InSingletonScope();
                injector.Bind<DisposableObjectHolder>().ToSelf().InSingletonScope();

                var managed = injector.Get<Managed<ManagedDisposable>>();
                var value = managed.Value;
                // Value gives the same object each time it is read, until the wrapper is disposed.
                Assert.Same(value, managed.Value);
                managed.Dispose();
                Assert.True(value.IsDisposed);

                singleton = (ManagedDisposable) injector.Get<IDisposable>();
                // This ManagedDisposable comes from the holder's field initializer and not from
                // the container, so disposing the injector must leave it alone.
                kept = injector.Get<DisposableObjectHolder>().Value;
            }

            // Disposing the injector disposes the singleton that was bound with TryDisposeObjects.
            Assert.True(singleton.IsDisposed);
            Assert.False(kept.IsDisposed);
        }

        public class DisposableObjectHolder
        {
            public readonly ManagedDisposable Value = new ManagedDisposable();
        }

        [Fact]
        public void ChildGetsClonedComponents()
        {
            using (var injector = new DordelixInjector())
            {
                var child = injector.CreateChild();
                // The child has its own copies of the components. Registering CustomManaged<> with
                // the child's wrapper converter, and binding on the child, changes only the child.
                child.Components.BindingActivatorComponent.GetConverter<InjectorWrapperConverter>()
                    .InjectorWrapperTypes.Add(typeof(CustomManaged<>));
                child.Bind<ManagedDisposable>().ToSelf().InManagedScope().TryDisposeObjects();

                var custom = child.Get<CustomManaged<ManagedDisposable>>();
                Assert.False(custom.Value.IsDisposed);
                custom.Dispose();
                Assert.True(custom.Value.IsDisposed);
                // The parent got neither the wrapper type nor the binding, so it still has nothing
                // for this request.
                Assert.Throws<BindingNotFoundException>(() => injector.Get<CustomManaged<ManagedDisposable>>());
            }
        }
    }
}
