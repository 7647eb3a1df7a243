/*
 * Answers requests for generic wrapper types, by default only Managed<T>. It accepts a closed type
 * whose generic definition is listed, and calls that type's constructor with the injector and a
 * context for the type argument.
 */
using System;
using System.Collections.Generic;
using ValleFen.Infrastructure;
using ValleFen.Interface;
using ValleFen.Interface.Components;

namespace ValleFen.Core.Components
{
    /// <summary>
    /// Builds a registered wrapper type W&lt;T&gt; through its constructor (IInjector, IBindingContext of T).
    /// </summary>
    public class InjectorWrapperConverter : IBindingConverter
    {
        public InjectorWrapperConverter()
            : this(new[] { typeof(Managed<>) })
        {
        }

        private InjectorWrapperConverter(IEnumerable<Type> injectorWrapperTypes)
        {
            InjectorWrapperTypes = new List<Type>(injectorWrapperTypes);
        }

        /// <summary>
        /// Open generic definitions; adding one here lets CanConvert accept its closed types.
        /// </summary>
        public IList<Type> InjectorWrapperTypes { get; private set; }

        public bool CanConvert(Type service)
        {
            return service.IsGenericType && InjectorWrapperTypes.Contains(service.GetGenericTypeDefinition());
        }

        public object Convert(IBindingContext context)
        {
            // For Managed<Foo> this is Managed<Foo>(IInjector, IBindingContext), and the value
            // context below asks for Foo.
            var constructor = context.Service.GetConstructor(new[] { typeof(IInjector), typeof(IBindingContext) });
            var valueContext = new BindingContext(context, context.Service.GetGenericArguments()[0], context.TargetType);

            return ExpressionReflectionExtension.GetConstructorActivator(constructor, true)(
                new object[] { context.Injector, valueContext });
        }

        public IBindingConverter Clone()
        {
            // Copies the list, so wrapper types added to a child's converter stay out of the
            // parent's.
            return new InjectorWrapperConverter(InjectorWrapperTypes);
        }
    }
}
