using System;

// ReSharper disable once CheckNamespace
namespace Garrovel.Xmltv.KissCon.Annotations
{
  /// <summary>
  /// Bit flags; WithMembers is the OR of the two single bits.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Itself is 1, so Default equals 1, not 0.
    /// </summary>
    Default = Itself,
    Itself = 1,
    /// <summary>Members of entity marked with attribute are considered used</summary>
    Members = 2,
    /// <summary>Entity marked with attribute and all its members considered used</summary>
    WithMembers = Itself | Members,
  }
}
