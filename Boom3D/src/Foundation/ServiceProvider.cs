// Callers in every Boom3D namespace name ServiceProvider unqualified.
global using ServiceProvider = Boom3D.Helpers.ServiceProvider;
using System;
using System.Collections.Generic;
using System.IO;
using Foundation.Core;
using Unity;

namespace Boom3D.Helpers
{
    /// <summary>
    /// The program's service container. Modules register their bindings through LoadModule, and
    /// Get resolves a type with its constructor arguments.
    /// </summary>
    public static class ServiceProvider
    {
        private static IUnityContainer _container = CreateContainer();
        private static readonly List<IModule> _modules = new List<IModule>();

        /// <summary>
        /// The folder the program runs from.
        /// </summary>
        public static string AppDir => Path.GetDirectoryName(typeof(ServiceProvider).Assembly.Location);

        public static Version AppVersion => typeof(ServiceProvider).Assembly.GetName().Version;

        public static void LoadModule(IModule module)
        {
            module.OnLoad(new Binder(_container));
            _modules.Add(module);
        }

        public static T Get<T>() => _container.Resolve<T>();

        /// <summary>
        /// Disposes the modules and the container with its singletons, and starts an empty one.
        /// </summary>
        public static void Dispose()
        {
            foreach (IModule module in _modules)
            {
                module.Dispose();
            }
            _modules.Clear();
            _container.Dispose();
            _container = CreateContainer();
        }

        /// <summary>
        /// Settings is served as Settings.Default, so both names give the one instance.
        /// </summary>
        private static IUnityContainer CreateContainer()
        {
            var container = new UnityContainer();
            container.RegisterFactory<Settings>(_ => Settings.Default);
            return container;
        }

        private sealed class Binder : IBinder
        {
            private readonly IUnityContainer _container;

            public Binder(IUnityContainer container)
            {
                _container = container;
            }

            public void Bind<TInterface, TImplementation>(bool singleton) where TImplementation : TInterface
            {
                if (singleton)
                {
                    _container.RegisterSingleton<TInterface, TImplementation>();
                }
                else
                {
                    _container.RegisterType<TInterface, TImplementation>();
                }
            }

            public void BindSingleton<T>()
            {
                // Settings is already registered by CreateContainer.
                if (!_container.IsRegistered<T>())
                {
                    _container.RegisterSingleton<T>();
                }
            }

            public void BindToSelf<T>() => _container.RegisterType<T>();
        }
    }
}
