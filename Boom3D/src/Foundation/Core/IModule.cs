using System;

namespace Foundation.Core
{
    /// <summary>
    /// A set of bindings that ServiceProvider.LoadModule hands a binder to.
    /// </summary>
    public interface IModule : IDisposable
    {
        void OnLoad(IBinder binder);
    }
}
