/*
 * Persists typed values under a fixed per-user registry key, stored as hexadecimal text. Set turns
 * a value's string form into UTF-16 bytes, written as two hex digits each. Get reverses that and
 * converts the result to the requested type, falling back to the supplied default.
 */
using System;
using Microsoft.Win32;

namespace Boom3D;

public class UserRegistryPropertyStore
{
    #region Fields

    /// <summary>
    /// CreateSubKey opens the key if it exists, or creates it, when an instance is constructed.
    /// </summary>
    private readonly RegistryKey _registryKey = Registry.CurrentUser.CreateSubKey(CustomRegistryFolder, RegistryKeyPermissionCheck.ReadWriteSubTree);

    #endregion

    private static string CustomRegistryFolder = @"Software\" + "{8A02D897-5A3E-4139-91FD-F8377DD6132C}";

    #region Methods

    public T Get<T>(string key, T Default = default(T))
    {
        return GetValue(Convert.ToString(GetRegistryValue(key, Default)), Default);
    }

    private static T GetValue<T>(string value, T Default)
    {
        try
        {
            return (T) Convert.ChangeType(value, typeof (T));
        }
        catch (Exception)
        {
            return Default;
        }
    }

    public void Set<T>(string key, T value)
    {
        OpenCreateKey(key, value);
    }

    private void OpenCreateKey(string RegName, object RegValue)
    {
        _registryKey.SetValue(RegName, ToHexString(RegValue));
    }

    private object GetRegistryValue(string RegName, object DefaultValue)
    {
        object value = _registryKey.GetValue(RegName, DefaultValue);
        // A missing value returns the same Default object, so this reference check skips decoding
        // only in that case.
        if (value != DefaultValue) value = FromHexString(value);
        return value;
    }

    private static string ToHexString(object str)
    {
        var sb = new System.Text.StringBuilder();
        // Encoding.Unicode is little-endian UTF-16, so "A" becomes the bytes 41 00 and the text
        // "4100".
        var bytes = System.Text.Encoding.Unicode.GetBytes(str.ToString());
        foreach (var t in bytes) sb.Append(t.ToString("X2"));
        return (sb.ToString());
    }

    private static string FromHexString(object hexStr)
    {
        var s = hexStr.ToString();
        // Integer division means a trailing odd hex digit is ignored.
        var bytes = new byte[s.Length/2];
        for (var i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(s.Substring(i*2, 2), 16);
        return (System.Text.Encoding.Unicode.GetString(bytes));
    }

    #endregion
}
