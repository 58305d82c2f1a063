/*
 * Settings access used by SettingsController: Get, TrySet returning errors through an out array,
 * an auto-update query, Initialize, and a SettingsChanged event.
 */
using System;
using Fiddler.WebUi.Models.Settings;

namespace Fiddler.WebUi.Services.Interfaces
{
    public interface ISettingsService
    {
        void Initialize();
        event EventHandler<Settings.SettingsChangedEventArgs> SettingsChanged;
        Models.Settings.Settings Get();
        bool TrySet(Models.Settings.Settings settings, out string[] errors);
        bool IsAutoUpdateEnabled();
    }
}
