/*
 * Turns a request for one of four list-like generics of T into a new List<T> holding every object
 * that ResolveAll returns for T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValleFen.Interface;
using ValleFen.Interface.Components;

namespace ValleFen.Core.Components
{
    /// <summary>
    /// List&lt;T&gt;, ICollection&lt;T&gt;, IList&lt;T&gt; and IEnumerable&lt;T&gt;: the objects of all bindings of T.
    /// </summary>
    public class CollectionConverter : IBindingConverter
    {
        private static readonly Type[] CollectionTypes =
            { typeof(List<>), typeof(ICollection<>), typeof(IList<>), typeof(IEnumerable<>) };

        public bool CanConvert(Type service)
        {
            // Only these four open generic types match; an array or any other generic type does
            // not.
            return service.IsGenericType && CollectionTypes.Contains(service.GetGenericTypeDefinition());
        }

        public object Convert(IBindingContext context)
        {
            var itemType = context.Service.GetGenericArguments()[0];
            // A List<T> is built even for an IEnumerable<T>, ICollection<T> or IList<T> request,
            // because it implements all three.
            var list = (IList) Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));

            // Item resolution keeps the collection's target type, so conditions on T see the same
            // target the collection was requested for.
            foreach (var item in context.Injector.ResolveAll(new BindingContext(context, itemType, context.TargetType)))
            {
                list.Add(item);
            }

            return list;
        }

        public IBindingConverter Clone()
        {
            // Returns this same instance, since the converter holds no state of its own.
            return this;
        }
    }
}
