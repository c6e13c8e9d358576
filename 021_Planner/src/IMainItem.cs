namespace Planner
{
    /// <summary>
    /// An item shown in the planner's main area (the overview), tied to the main window's model.
    /// </summary>
    public interface IMainItem
    {
        MainWindowViewModel MainWindow { get; set; }
        string MainItemType { get; }
    }
}
