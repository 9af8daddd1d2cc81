/*
 * Describes one key combination by id, target service, modifiers and key; only the IsActive setter
 * has logic, which forwards changes to the owning manager.
 */
using System.Windows.Input;
using Foundation.Core;

namespace Boom3D
{
    /// <summary>
    /// A system-wide key combination for one service; it is registered while active.
    /// </summary>
    public class Hotkey
    {
        private bool _isActive;

        public Hotkey(int id, ServiceName service, ModifierKeys modifiers, Key key)
        {
            Id = id;
            Service = service;
            Modifiers = modifiers;
            Key = key;
        }

        public int Id { get; }
        public ServiceName Service { get; }
        public ModifierKeys Modifiers { get; }
        public Key Key { get; }

        internal HotKeyManager Manager { get; set; }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // Setting the same value returns early. Before HotKeyManager.Add sets Manager,
                // only the field changes, so HotkeySetup's initializer value is registered by Add.
                if (_isActive == value)
                    return;
                _isActive = value;
                Manager?.ResetHotkey(this);
            }
        }
    }
}
