/*
 * Passes each hotkey's ServiceName on to Invoked subscribers.
 */
using Foundation.Core;
using System;

namespace Boom3D
{
	public class HotkeyViewActor : IHotkeyActor
	{
		public event Action<ServiceName> Invoked;
		public void Act(ServiceName Service)
		{
			Invoked?.Invoke(Service);
		}

	}
}
