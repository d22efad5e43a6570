using System.Configuration;
using System.Security;

namespace Garrovel.Xmltv.KissCon.Properties
{
  /// <summary>
  /// Works around Mono's settings provider, which saves settings still at their default as empty
  /// values, trims string values when it reads them back (formats such as "% " lose their space)
  /// and whose Reset keeps the saved values. Under Mono, strings are stored as XML, every user
  /// setting is written on saving, and Reset writes the defaults itself.
  /// </summary>
  internal sealed partial class Settings
  {
    private static readonly bool IsMono = System.Type.GetType("Mono.Runtime") != null;

    public Settings()
    {
      if (!IsMono) return;
      foreach (SettingsProperty property in Properties)
      {
        if (property.PropertyType != typeof(string) || !IsUserSetting(property)) continue;
        property.SerializeAs = SettingsSerializeAs.Xml;
        var defaultValue = (string) property.DefaultValue;
        if (!string.IsNullOrEmpty(defaultValue))
          property.DefaultValue = "<string>" + SecurityElement.Escape(defaultValue) + "</string>";
      }
      SettingsSaving += (sender, e) =>
      {
        foreach (SettingsPropertyValue value in PropertyValues)
          if (value.UsingDefaultValue) value.PropertyValue = value.PropertyValue;
      };
    }

    /// <summary>
    /// Brings back the default of every user setting and saves them.
    /// </summary>
    public new void Reset()
    {
      if (!IsMono)
      {
        base.Reset();
        return;
      }
      foreach (SettingsProperty property in Properties)
        if (IsUserSetting(property)) this[property.Name] = new SettingsPropertyValue(property).PropertyValue;
      Save();
    }

    private static bool IsUserSetting(SettingsProperty property)
    {
      return property.Attributes[typeof(UserScopedSettingAttribute)] != null;
    }
  }
}
