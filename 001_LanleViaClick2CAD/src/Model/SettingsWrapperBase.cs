/*
 * Base for the settings wrappers. Each property maps to the same-named entry in a UserSettings
 * store, using the caller's member name, and casts it to the requested type. Set writes and raises
 * PropertyChanged only when the value differs, and reports whether it did. Nothing reaches disk
 * until Save, which subclasses can override to add their own steps before calling the base.
 */
using LanleVia.Click2CAD.Properties;
using LanleVia.Click2CAD.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanleVia.Click2CAD.Model
{
    public abstract class SettingsWrapperBase : ISettings
    {
        protected readonly UserSettings UserSettingsService;

        /// <summary>
        /// Binds to the shared default settings instance, so wrappers built this way read and write
        /// the same store.
        /// </summary>
        protected SettingsWrapperBase()
            : this(UserSettings.Default)
        {
        }

        /// <summary>
        /// Reads and writes the given settings; a copy of its own keeps the values from the
        /// settings in effect.
        /// </summary>
        protected SettingsWrapperBase(UserSettings userSettings)
        {
            // The reference is kept as given, so changes made here appear in that same settings
            // object.
            UserSettingsService = userSettings;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public virtual void Save()
        {
            UserSettingsService.Save();
        }

        protected T Get<T>([CallerMemberName] string? settingName = null)
        {
            if (string.IsNullOrEmpty(settingName))
            {
                throw new ArgumentNullException(nameof(settingName));
            }

            // The cast throws InvalidCastException if the stored value has another type. A boxed
            // int reads fine as int?.
            return (T)UserSettingsService[settingName];
        }

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool Set<T>(T newValue, [CallerMemberName] string? settingName = null)
        {
            if (string.IsNullOrEmpty(settingName))
            {
                throw new ArgumentNullException(nameof(settingName));
            }

            var oldValue = (T)UserSettingsService[settingName];

            // Setting ProxyPort to 8080 when it already holds 8080 returns false and raises no
            // event.
            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                return false;
            }

            UserSettingsService[settingName] = newValue;
            // The setting name doubles as the property name, so bindings on the property refresh.
            OnPropertyChanged(settingName);
            return true;
        }
    }
}
