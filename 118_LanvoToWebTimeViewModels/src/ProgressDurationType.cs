namespace LanvoTo.WebTime.ViewModels
{

    /// <summary>
    /// Defines the type of duration.
    /// </summary>
    public enum ProgressDurationType
    {
        /// <summary>
        /// No duration.
        /// </summary>
        None,
        /// <summary>
        /// Duration represented by percentage progress.
        /// </summary>
        Percentage,
        /// <summary>
        /// Duration represented by unit count e.g. number of pictures.
        /// </summary>
        Units,
        /// <summary>
        /// Duration represented by the end time.
        /// </summary>
        Time,
        /// <summary>
        /// No type chosen: the search filter lets every activity through.
        /// </summary>
        NotSet,
        Any = NotSet,
        // Names the advanced client (121) uses.
        HourOrMinute = Time,
        Hour = Time,
        Unit1 = Units
    }
}
