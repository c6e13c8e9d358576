/*
 * Lists import system types and receives configuration changes marked create, update or delete.
 */
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Import
{
    public enum ImportSystemUpdateType
    {
        Create,
        Update,
        Delete,
        /// <summary>
        /// Past-tense members alias the same three values.
        /// </summary>
        Created = Create,
        Updated = Update,
        Deleted = Delete
    }

    public interface IImportSystemManager
    {
        ImportSystemTypeIdentifier[] GetTypes();

        void ConfigurationUpdated(ImportSystem update, ImportSystemUpdateType type);
    }
}
