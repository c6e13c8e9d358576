/*
 * An import instance exposes an integer Id and a callback taking untyped state.
 */
namespace LanvoTo.Import
{
    public interface IImportSystem
    {
        int Id { get; }
        void ScheduledCallback(object state);
    }
}
