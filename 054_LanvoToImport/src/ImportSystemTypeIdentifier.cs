using System;

namespace LanvoTo.Import
{
    /// <summary>
    /// Marked serializable so identifiers can cross serialization boundaries; Uri and Version
    /// together distinguish provider instances, while Name is only for display and need not be
    /// unique.
    /// </summary>
    [Serializable]
    public class ImportSystemTypeIdentifier
    {
        /// <summary>
        /// Name is expected to be a business user friendly name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Usually a unique identifier that is used to differentiate two instances
        /// where their versions have been changed or they are different types.
        /// </summary>
        public string Uri { get; set; }
        /// <summary>
        /// Indicates a changed in the contract. The ImportSystemControl should be
        /// able to deal with the connection strings if the contract has changed
        /// between versions.
        /// </summary>
        public string Version { get; set; }

    }
}
