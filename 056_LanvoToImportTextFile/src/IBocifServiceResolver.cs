/*
 * Contract for obtaining a typed Bocif service for any requested type.
 */
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Import.TextFile
{
    public interface IBocifServiceResolver
    {
        IBocifService<T> GetService<T>() ;
    }
}
