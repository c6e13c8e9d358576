namespace LanvoTo.Client.Advanced
{
  /// <summary>
  /// Which panel the detail area shows.
  /// </summary>
  public enum DetailView
  {
    /// <summary>
    /// Die Detailanzeige enthält die Mitarbeiter-Kennzahlen.
    /// </summary>
    EmployeeDetails,

    /// <summary>
    /// Die Detailanzeige enthält die Zeitkorrektur.
    /// </summary>
    TimeCorrection,

    /// <summary>
    /// Die Detailanzeige enthält die Planungskorrektur.
    /// </summary>
    Schedule
  }
}
