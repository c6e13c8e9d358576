namespace LanvoTo.Import
{
    /// <summary>
    /// Implemented by each import provider. GetIdentifier describes the provider type,
    /// CreateImportSystem starts a scheduled job, and StopImportSystem should receive a job this
    /// same control created.
    /// </summary>
    public interface IImportSystemControl
    {
        /// <summary>
        /// Return an identifier that can be used by the administrator when scheduling a task.
        /// </summary>
        /// <returns></returns>
        ImportSystemTypeIdentifier GetIdentifier();
        /// <summary>
        /// Create an instance of the ImportSystem which will run as per
        /// the configured schedule.
        /// </summary>
        /// <param name="importSystem"></param>
        /// <returns></returns>
        IImportSystem CreateImportSystem(LanvoTo.WebTime.Bocif.ImportSystem importSystem);
        /// <summary>
        /// Stop executing the ImportSystem.
        /// </summary>
        /// <param name="system"></param>
        void StopImportSystem(IImportSystem system);
        
    }
    
}
