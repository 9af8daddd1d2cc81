namespace Boom3D
{
    /// <summary>
    /// Receives the hotkeys that HotKeyManager catches.
    /// </summary>
    public interface IHotkeyListener
    {
        void OnHotkeyPressed(Hotkey hotkey);
    }

    /// <summary>
    /// Passes each pressed hotkey's service to the hotkey actor.
    /// </summary>
    public class HotkeyListener : IHotkeyListener
    {
        private readonly IHotkeyActor _actor;

        public HotkeyListener(IHotkeyActor actor)
        {
            _actor = actor;
        }

        public void OnHotkeyPressed(Hotkey hotkey)
        {
            _actor.Act(hotkey.Service);
        }
    }
}
