/*
 * Wraps the app's local settings store with two typed helpers. The first writes a value only when
 * its key is new or holds a different value, and reports whether anything changed. The second
 * reads a value cast to the requested type and falls back to a default when the key is absent.
 * Both swallow every exception.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;


namespace Boom3D.Helpers
{
    public class AppSettings
    {
        public AppSettings() { }
        private static AppSettings Instance = new AppSettings();
        readonly ApplicationDataContainer LocalSettings = ApplicationData.Current.LocalSettings;

        #region Add-Update Values
        public bool AddOrUpdateValue(string Key, Object value)
        {
            var valueChanged = false;

            try
            {
                var settings = new KeyValuePair<string, Object>(Key, value);

                if (LocalSettings.Values.Keys.Contains(Key))
                {
                    // object.Equals is used here, so writing an equal value leaves the store
                    // untouched and the method returns false.
                    if (!Equals(LocalSettings.Values[Key], value))
                    {
                        LocalSettings.Values[Key] = value;
                        valueChanged = true;
                    }
                }
                else
                {
                    LocalSettings.Values.Add(settings);
                    valueChanged = true;
                }

                return valueChanged;
            }
            catch (Exception)
            {

            }
            // Reached only after an exception. valueChanged is still false here, because it is set
            // only after a write succeeds and is then returned at once.
            return valueChanged;
        }
        #endregion

        #region GET VALUE
        public T GetValueOrDefault<T>(string Key, T defaultValue)
        {
            T value;
            value = default(T);
            try
            {
                if (LocalSettings.Values.Keys.Contains(Key))
                    value = (T)LocalSettings.Values[Key];
                else
                    return defaultValue;
            }
            catch (Exception)
            {
            }
            // If the stored value can't be cast to T (for example an int read as string), the
            // swallowed exception leaves default(T) here, not defaultValue.
            return value;
        }

        #endregion
    }
}
