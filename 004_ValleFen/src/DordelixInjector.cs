/*
 * Holds bindings and resolves services through them, then through converters, then through
 * constructors. Modules are loaded by the constructor, or found by attribute before the next
 * lookup. Bind tags each binding made during a module's Load with that module, so Unload can end
 * its scope and drop it. A child injector reaches its parent's bindings only by search; it has its
 * own components, bindings and unit-of-work storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleFen.Core;
using ValleFen.Core.Components;
using ValleFen.Exceptions;
using ValleFen.Interface;
using ValleFen.Interface.Infrastructure;
using ValleFen.Interface.Modules;
using ValleFen.Scope;

namespace ValleFen
{
    public class DordelixInjector : DisposableObject, IInjector
    {
        /// <summary>
        /// Null for a root injector; a child searches it after its own bindings.
        /// </summary>
        private readonly DordelixInjector _parent;
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly List<IInjectorModule> _modules = new List<IInjectorModule>();
        /// <summary>
        /// Set only while a module's Load runs, so Bind tags new bindings with that module;
        /// bindings made outside Load belong to no module and no Unload removes them.
        /// </summary>
        private IInjectorModule _loadingModule;
        /// <summary>
        /// The attribute already scanned for, so the assembly scan runs once per setting value.
        /// </summary>
        private Type _autoLoadedAttribute;

        public DordelixInjector(params IInjectorModule[] modules)
            : this(new InjectorSettings(), modules)
        {
        }

        public DordelixInjector(InjectorSettings settings, params IInjectorModule[] modules)
            : this(null, settings, new ComponentContainer())
        {
            foreach (var module in modules)
            {
                Load(module);
            }
        }

        private DordelixInjector(DordelixInjector parent, InjectorSettings settings, ComponentContainer components)
        {
            _parent = parent;
            Settings = settings;
            Components = components;
            UnitOfWorkStorage = new ScopeStorage();
        }

        public InjectorSettings Settings { get; private set; }

        public ComponentContainer Components { get; private set; }

        internal ScopeStorage UnitOfWorkStorage { get; private set; }

        public IBindingToSyntax<T> Bind<T>()
        {
            // Each binding gets its own lifecycle object from the factory, so two bindings never
            // share cached instances.
            var binding = new Binding(typeof(T), Settings.DefaultScopeLifecycleFactory(), _loadingModule);

            lock (_bindings)
            {
                _bindings.Add(binding);
            }

            return new BindingSyntax<T>(binding);
        }

        public T Get<T>()
        {
            return (T) Resolve(new BindingContext(typeof(T), null, this));
        }

        /// <summary>
        /// A binding of the service, else a converter, else the service's own constructor.
        /// </summary>
        public object Resolve(IBindingContext context)
        {
            // Earlier bindings win, and a child's own bindings come before its parent's.
            var binding = FindBindings(context).FirstOrDefault();
            if (binding != null)
            {
                return binding.Resolve(context);
            }

            object result;
            if (Components.BindingActivatorComponent.TryConvert(context, out result))
            {
                return result;
            }

            // A concrete class with no binding is built by its constructor; an unbound interface
            // with no converter ends in the exception below.
            if (IsSelfBindable(context.Service))
            {
                return Components.BindingActivatorComponent.Activate(context.Service, context);
            }

            throw new BindingNotFoundException(context.Service);
        }

        public IList<object> ResolveAll(IBindingContext context)
        {
            // Only bindings count here, with no converter or constructor fallback, so a service
            // with none gives an empty list.
            return FindBindings(context).Select(binding => binding.Resolve(context)).ToList();
        }

        internal bool CanResolve(IBindingContext context)
        {
            return FindBindings(context).Any()
                || Components.BindingActivatorComponent.CanConvert(context.Service)
                || IsSelfBindable(context.Service);
        }

        public IInjector CreateChild()
        {
            // Only the default scope is copied, so the child has no auto-load attribute; its
            // cloned components can change without touching the parent's.
            var settings = new InjectorSettings { DefaultScopeLifecycleFactory = Settings.DefaultScopeLifecycleFactory };
            return new DordelixInjector(this, settings, Components.Clone());
        }

        public IManagedScope CreateManagedScope()
        {
            return new ManagedScope(this);
        }

        public void Unload(string name)
        {
            // First throws InvalidOperationException when no loaded module has that name.
            Unload(_modules.First(module => module.Name == name));
        }

        public void Unload(Type type)
        {
            Unload(_modules.First(module => module.GetType() == type));
        }

        private void Unload(IInjectorModule module)
        {
            _modules.Remove(module);

            lock (_bindings)
            {
                foreach (var binding in _bindings.Where(binding => binding.Module == module))
                {
                    // Ends the scope first, so objects it holds are disposed when the binding
                    // asked for that.
                    binding.Scope.Dispose();
                }

                _bindings.RemoveAll(binding => binding.Module == module);
            }
        }

        private void Load(IInjectorModule module)
        {
            // Set before Load so the module's Bind calls reach this injector.
            module.Injector = this;
            _loadingModule = module;

            try
            {
                module.Load();
            }
            finally
            {
                // Cleared even when Load throws; the module is listed only after Load returns.
                _loadingModule = null;
            }

            _modules.Add(module);
        }

        /// <summary>
        /// Bindings of this injector, then of its parents, whose condition holds.
        /// </summary>
        private IEnumerable<Binding> FindBindings(IBindingContext context)
        {
            AutoLoadModules();

            Binding[] bindings;
            lock (_bindings)
            {
                // A snapshot, so matching runs outside the lock and a concurrent Bind cannot break
                // the enumeration.
                bindings = _bindings.ToArray();
            }

            var found = bindings.Where(binding => binding.Matches(context));
            return _parent == null ? found : found.Concat(_parent.FindBindings(context));
        }

        /// <summary>
        /// Loads, once per attribute, every module in the loaded assemblies that carries
        /// Settings.AttributeForAutoLoadModule and is not loaded yet.
        /// </summary>
        private void AutoLoadModules()
        {
            var attribute = Settings.AttributeForAutoLoadModule;
            if (attribute == null || attribute == _autoLoadedAttribute)
            {
                return;
            }

            // Recorded before loading, so a module whose Load resolves a service does not start
            // the scan again.
            _autoLoadedAttribute = attribute;
            var name = typeof(IInjectorModule).Assembly.GetName().Name;

            // Scans only assemblies that reference the one defining IInjectorModule. A type must
            // carry the attribute itself rather than inherit it, have a public parameterless
            // constructor, and have no loaded module of its type. ToList fixes the set before Load
            // changes _modules.
            var moduleTypes = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.GetReferencedAssemblies().Any(reference => reference.Name == name))
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => typeof(IInjectorModule).IsAssignableFrom(type) && !type.IsAbstract
                    && type.IsDefined(attribute, false) && type.GetConstructor(Type.EmptyTypes) != null
                    && _modules.All(module => module.GetType() != type))
                .ToList();

            foreach (var type in moduleTypes)
            {
                Load((IInjectorModule) Activator.CreateInstance(type));
            }
        }

        private static bool IsSelfBindable(Type type)
        {
            // For example, List<int> qualifies, while an interface, int, string or string[] does
            // not.
            return type.IsClass && !type.IsAbstract && !type.IsArray && type != typeof(string);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_bindings)
                {
                    foreach (var binding in _bindings)
                    {
                        binding.Scope.Dispose();
                    }
                }

                UnitOfWorkStorage.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
