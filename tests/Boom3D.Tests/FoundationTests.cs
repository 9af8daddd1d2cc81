/*
 * Three xUnit tests cover settings persistence, the static ServiceProvider and Result. The
 * settings test saves values to a JSON file in a fresh temp folder and reads them back into a new
 * instance. The service test loads TestModule, whose OnLoad binds the nested types below. It then
 * checks shared versus per-call instances and constructor injection into Consumer. Finally it
 * disposes the provider and expects the module to be disposed with it. The Result test checks that
 * a failure keeps its code, message and exception and has no value.
 */
using System;
using System.IO;
using Boom3D.Helpers;
using Foundation.Common;
using Foundation.Core;
using Xunit;

// The tests share one static ServiceProvider, which a test disposes: no two run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Boom3D.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void SettingsSurviveSaveAndFreshLoad()
        {
            // A GUID in "N" format (32 hex digits) gives each run its own folder. Nothing is
            // created in advance, so Load starts from a missing file.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string path = Path.Combine(dir, "settings.json");
            try
            {
                // Loading a path whose file does not exist yet is expected to give defaults with
                // IsFirstRun set.
                Settings settings = Settings.Load(path);
                Assert.True(settings.IsFirstRun);
                settings.IsFirstRun = false;
                // Each following line changes a different nested section, including a double, an
                // enum, a list and a Version, so the round trip covers every kind of value.
                settings.Effects.BassValue = 3.5;
                settings.Equalizer.SelectAllEqualizers = true;
                settings.Player.RepeatMode = RepeatMode.All;
                settings.Player.PlayerVolume = 0.8;
                settings.Offer.PreviousCampaigns.Add("spring");
                settings.UserInfo.UserId = "u1";
                settings.WMIProperties.DriverVersion = new Version(16, 51, 4, 105);
                // Save is given no path, so it writes to the path this instance was loaded from.
                settings.Save();

                // A second Load builds a separate instance, so these values can only come from the
                // file.
                Settings loaded = Settings.Load(path);
                Assert.False(loaded.IsFirstRun);
                Assert.Equal(3.5, loaded.Effects.BassValue);
                Assert.True(loaded.Equalizer.SelectAllEqualizers);
                Assert.Equal(RepeatMode.All, loaded.Player.RepeatMode);
                Assert.Equal(0.8, loaded.Player.PlayerVolume);
                Assert.Equal(new[] { "spring" }, loaded.Offer.PreviousCampaigns);
                Assert.Equal("u1", loaded.UserInfo.UserId);
                Assert.Equal(new Version(16, 51, 4, 105), loaded.WMIProperties.DriverVersion);
            }
            finally
            {
                // The check keeps cleanup from throwing over the real failure when the folder was
                // never created.
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ServiceProviderResolvesModuleBindings()
        {
            var module = new TestModule();
            try
            {
                // After this call, the bindings declared in TestModule.OnLoad are expected to be
                // in effect.
                ServiceProvider.LoadModule(module);

                // Bind with true yields one shared instance, Bind with false a new one per Get,
                // and BindSingleton one shared instance.
                Assert.Same(ServiceProvider.Get<IGreeter>(), ServiceProvider.Get<IGreeter>());
                Assert.NotSame(ServiceProvider.Get<ICounter>(), ServiceProvider.Get<ICounter>());
                Assert.Same(ServiceProvider.Get<Registry>(), ServiceProvider.Get<Registry>());

                // Consumer is bound to itself, so Get builds it through a constructor. A non-null
                // Counter shows the three-argument constructor was picked.
                Consumer first = ServiceProvider.Get<Consumer>();
                Consumer second = ServiceProvider.Get<Consumer>();
                Assert.NotSame(first, second);
                Assert.Same(ServiceProvider.Get<IGreeter>(), first.Greeter);
                Assert.NotNull(first.Counter);
                Assert.NotSame(first.Counter, second.Counter);
                Assert.Same(ServiceProvider.Get<Registry>(), first.Registry);
                // Settings was not bound by the module, yet it must resolve to Settings.Default.
                Assert.Same(Settings.Default, ServiceProvider.Get<Settings>());
            }
            finally
            {
                // Disposing in finally keeps a failed assertion from leaving the module loaded in
                // the shared static provider.
                ServiceProvider.Dispose();
            }
            // This is checked after disposal: disposing the provider has to reach the loaded
            // module.
            Assert.True(module.IsDisposed);
        }

        [Fact]
        public void ResultFailureCarriesTheError()
        {
            var exception = new InvalidOperationException();
            // The failure is built on Result<string> but held as Result, which the later cast back
            // depends on.
            Result result = Result<string>.Failure(1004, "Incorrect password", exception);

            Assert.False(result.IsSuccess);
            Assert.Equal(1004, result.Error.Code);
            Assert.Equal("Incorrect password", result.Error.Message);
            Assert.Same(exception, result.Error.Exception);
            // A failed Result<string> carries no value.
            Assert.Null(((Result<string>)result).Value);
            Assert.True(Result.Success().IsSuccess);
        }

        public interface IGreeter { }

        public interface ICounter { }

        public class Greeter : IGreeter { }

        public class Counter : ICounter { }

        public class Registry { }

        /// <summary>
        /// Two constructors, as UserAccount has: the one taking the most bound arguments is used.
        /// </summary>
        public class Consumer
        {
            public Consumer(IGreeter greeter)
            {
                Greeter = greeter;
            }

            /// <summary>
            /// Chaining to the one-argument constructor sets Greeter on both paths.
            /// </summary>
            public Consumer(IGreeter greeter, ICounter counter, Registry registry) : this(greeter)
            {
                Counter = counter;
                Registry = registry;
            }

            public IGreeter Greeter { get; }
            public ICounter Counter { get; }
            public Registry Registry { get; }
        }

        /// <summary>
        /// It records its own disposal so the test can see that disposing the provider reaches it.
        /// </summary>
        private class TestModule : IModule
        {
            public bool IsDisposed { get; private set; }

            public void OnLoad(IBinder binder)
            {
                // The bool argument decides between one shared instance (true) and a new one per
                // request (false).
                binder.Bind<IGreeter, Greeter>(true);
                binder.Bind<ICounter, Counter>(false);
                binder.BindSingleton<Registry>();
                // Without a self-binding, Get<Consumer> would have no binding to build from.
                binder.BindToSelf<Consumer>();
            }

            public void Dispose() => IsDisposed = true;
        }
    }
}
