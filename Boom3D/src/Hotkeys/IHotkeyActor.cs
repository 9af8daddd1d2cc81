using System;
using Foundation.Core;

namespace Boom3D
{
    /// <summary>
    /// Hands a pressed hotkey's service on to the views that subscribe.
    /// </summary>
    public interface IHotkeyActor
    {
        event Action<ServiceName> Invoked;
        void Act(ServiceName Service);
    }
}
