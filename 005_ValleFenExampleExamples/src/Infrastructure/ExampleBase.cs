/*
 * Base for runnable examples. Each has a name and Run, with helpers to build an injector and to
 * check for exceptions.
 */
using System;
using ValleFen.Interface;
using ValleFen.Interface.Modules;

namespace ValleFen.Example.Infrastructure
{
    public abstract class ExampleBase
    {
        public abstract string Name { get; }

        public abstract void Run();

        protected IInjector GetInjector(InjectorSettings settings = null, params IInjectorModule[] modules)
        {
            return new DordelixInjector(settings ?? new InjectorSettings(), modules);
        }

        /// <summary>
        /// Returns when action throws TException or a subclass. Other exceptions pass through, and
        /// throwing none raises InvalidOperationException.
        /// </summary>
        protected void ShouldThrow<TException>(Action action) where TException : Exception
        {
            try
            {
                action();
            }
            catch (TException)
            {
                return;
            }

            throw new InvalidOperationException(typeof(TException).Name + " was expected.");
        }
    }
}
