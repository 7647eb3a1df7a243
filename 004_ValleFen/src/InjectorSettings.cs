using System;
using ValleFen.Scope;

namespace ValleFen
{
    public class InjectorSettings
    {
        public InjectorSettings()
        {
            DefaultScopeLifecycleFactory = () => new TransientScopeLifecycle();
        }

        /// <summary>
        /// The scope of a binding that names none.
        /// </summary>
        public Func<ScopeLifecycleBase> DefaultScopeLifecycleFactory { get; set; }

        /// <summary>
        /// Modules marked with this attribute are loaded before the next resolution.
        /// </summary>
        public Type AttributeForAutoLoadModule { get; set; }
    }
}
