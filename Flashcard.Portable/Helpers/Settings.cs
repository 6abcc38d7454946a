// Helpers/Settings.cs
using Refractored.Xam.Settings;
using Refractored.Xam.Settings.Abstractions;

namespace Flashcard.Portable.Helpers
{
  /// <summary>
  /// This is the Settings static class that can be used in your Core solution or in any
  /// of your client applications. All settings are laid out the same exact way with getters
  /// and setters. 
  /// </summary>
  public static class Settings
  {
    /// <summary>
    /// Resolved on every access, so the platform implementation must be registered before any
    /// setting is read.
    /// </summary>
    private static ISettings AppSettings
    {
      get
      {
        return CrossSettings.Current;
      }
    }

    #region Setting Constants
    
    private const string SettingsKey = "settings_key";
    private const string DeviceIDKey = "device_id";
    /// <summary>
    /// Returned when nothing has been stored under the key yet.
    /// </summary>
    private static readonly string SettingsDefault = string.Empty;
    
    #endregion


    /// <summary>
    /// Single string setting persisted under one fixed key; writing replaces the previous value.
    /// </summary>
    public static string GeneralSettings
    {
      get
      {
        return AppSettings.GetValueOrDefault<string>(SettingsKey, SettingsDefault);
      }
      set
      {
        AppSettings.AddOrUpdateValue<string>(SettingsKey, value);
      }
    }


    /// <summary>
    /// Made once per install and kept in the settings, so later starts read the same id.
    /// </summary>
    public static string DeviceID
    {
      get
      {
        var id = AppSettings.GetValueOrDefault<string>(DeviceIDKey, SettingsDefault);
        if (string.IsNullOrEmpty(id))
        {
          id = System.Guid.NewGuid().ToString();
          AppSettings.AddOrUpdateValue<string>(DeviceIDKey, id);
        }
        return id;
      }
    }
  }
}
