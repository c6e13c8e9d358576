namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// The painting state a time grid's painters share, held as a resource of the view.
    /// </summary>
    public class TimePainterContext
    {
    }
}
