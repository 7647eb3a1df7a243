/*
 * Lets a service depend on Func<T>. Convert builds a context for T and then, through reflection, a
 * closure over that context; every call of the closure goes back to the injector's Resolve.
 */
using System;
using System.Reflection;
using ValleFen.Interface;
using ValleFen.Interface.Components;

namespace ValleFen.Core.Components
{
    /// <summary>
    /// Func&lt;T&gt;: each call resolves T anew.
    /// </summary>
    public class FactoryConverter : IBindingConverter
    {
        /// <summary>
        /// Looked up by name once per type; Convert closes it over the requested T.
        /// </summary>
        private static readonly MethodInfo CreateFactoryMethod =
            typeof(FactoryConverter).GetMethod("CreateFactory", BindingFlags.NonPublic | BindingFlags.Static);

        public bool CanConvert(Type service)
        {
            return service.IsGenericType && service.GetGenericTypeDefinition() == typeof(Func<>);
        }

        public object Convert(IBindingContext context)
        {
            // For Func<ILogger>, this context asks for ILogger and keeps the original target type.
            var valueContext = new BindingContext(context, context.Service.GetGenericArguments()[0], context.TargetType);
            return CreateFactoryMethod.MakeGenericMethod(valueContext.Service).Invoke(null, new object[] { valueContext });
        }

        private static Func<T> CreateFactory<T>(IBindingContext context)
        {
            return () => (T) context.Injector.Resolve(context);
        }

        /// <summary>
        /// The class has no fields, so a parent and its child can share one instance.
        /// </summary>
        public IBindingConverter Clone()
        {
            return this;
        }
    }
}
