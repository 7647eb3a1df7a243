/*
 * Holds the converters for services built by conversion, and creates ordinary objects through
 * constructor injection. TryConvert asks the converters in list order, and the first one that
 * accepts the service is used. Activate tries public constructors from the most parameters to the
 * fewest, and calls the first one whose parameters the injector can all resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleFen.Exceptions;
using ValleFen.Interface;
using ValleFen.Interface.Components;

namespace ValleFen.Core.Components
{
    /// <summary>
    /// Creates objects through their constructors and builds services from their converters.
    /// </summary>
    public class BindingActivatorComponent : IComponent
    {
        private readonly List<IBindingConverter> _converters;

        public BindingActivatorComponent()
            : this(new IBindingConverter[] { new InjectorWrapperConverter(), new FactoryConverter(), new CollectionConverter() })
        {
        }

        private BindingActivatorComponent(IEnumerable<IBindingConverter> converters)
        {
            _converters = converters.ToList();
        }

        public T GetConverter<T>() where T : IBindingConverter
        {
            return _converters.OfType<T>().FirstOrDefault();
        }

        internal bool CanConvert(Type service)
        {
            return _converters.Any(converter => converter.CanConvert(service));
        }

        internal bool TryConvert(IBindingContext context, out object result)
        {
            var found = _converters.FirstOrDefault(converter => converter.CanConvert(context.Service));
            // When no converter accepts the service, result is null and the method returns false.
            result = found == null ? null : found.Convert(context);
            return found != null;
        }

        /// <summary>
        /// Calls the constructor with the most parameters that the injector can all resolve.
        /// </summary>
        internal object Activate(Type type, IBindingContext context)
        {
            var injector = (DordelixInjector) context.Injector;

            // Constructors with equal parameter counts stay in reflection order. Example: with (),
            // (A) and (A, B) where B has no binding, (A, B) fails and (A) is used.
            foreach (var constructor in type.GetConstructors().OrderByDescending(item => item.GetParameters().Length))
            {
                var contexts = constructor.GetParameters()
                    .Select(parameter => new BindingContext(context, parameter.ParameterType, type))
                    .ToArray();

                // A parameterless constructor always passes, because All over no contexts is true.
                if (contexts.All(injector.CanResolve))
                {
                    var arguments = contexts.Select(argument => injector.Resolve(argument)).ToArray();
                    return ExpressionReflectionExtension.GetConstructorActivator(constructor, true)(arguments);
                }
            }

            // Reached when no public constructor has all of its parameters resolvable, or when the
            // type has no public constructor.
            throw new BindingNotFoundException(type);
        }

        public IComponent Clone()
        {
            // The copy gets each converter's own Clone in the same order.
            return new BindingActivatorComponent(_converters.Select(converter => converter.Clone()));
        }
    }
}
