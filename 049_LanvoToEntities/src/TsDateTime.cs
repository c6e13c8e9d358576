using PRITANEX.Shared.Converters;

namespace LanvoTo.Entities
{
  /// <summary>Smallest and largest dates that can be stored by the NullableDateTimeConverter.</summary> 
  public static class TsDateTime {
    /// <summary>Smallest storable date (1/1/1970 UTC).</summary> 
    public static readonly System.DateTime MinValue = NullableDateTimeConverter.baseTime;

    /// <summary>Largest storable date.</summary> 
    public static readonly System.DateTime MaxValue = NullableDateTimeConverter.maxTime;
  }
}
