/*
 * Keeps the components an injector uses and finds them by type. The default constructor seeds one
 * BindingActivatorComponent. Every read and write of the list locks on the list itself, so
 * components can be added and looked up from several threads. Clone gives a child injector its own
 * list of copies, so components added later to the child never reach the parent.
 */
using System.Collections.Generic;
using System.Linq;
using ValleFen.Interface.Components;

namespace ValleFen.Core.Components
{
    public class ComponentContainer
    {
        private readonly List<IComponent> _components;

        public ComponentContainer()
            : this(new IComponent[] { new BindingActivatorComponent() })
        {
        }

        private ComponentContainer(IEnumerable<IComponent> components)
        {
            _components = components.ToList();
        }

        public BindingActivatorComponent BindingActivatorComponent
        {
            get
            {
                BindingActivatorComponent component;
                // Null when no BindingActivatorComponent is in the list.
                TryGet(out component);
                return component;
            }
        }

        public void Add(IComponent component)
        {
            lock (_components)
            {
                _components.Add(component);
            }
        }

        /// <summary>
        /// Finds the first component of the given type.
        /// </summary>
        public bool TryGet<T>(out T component)
        {
            lock (_components)
            {
                component = _components.OfType<T>().FirstOrDefault();
            }

            return component != null;
        }

        /// <summary>
        /// The components of a child injector: a clone of each.
        /// </summary>
        public ComponentContainer Clone()
        {
            lock (_components)
            {
                // The private constructor's ToList runs inside this lock, so every copy is made
                // while no other thread can change the list.
                return new ComponentContainer(_components.Select(component => component.Clone()));
            }
        }
    }
}
