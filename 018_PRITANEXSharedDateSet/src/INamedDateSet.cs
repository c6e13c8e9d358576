using System.Collections.Generic;

namespace PRITANEX.Shared.DateSet
{
    /// <summary>
    /// A store of named date sets that DateSetDeclare writes to and DateSetNamed resolves from,
    /// through DateSetHelperSingleton. Names and integer ids map one to one.
    /// </summary>
    public interface INamedDateSet
    {
        DateSet GetNamedDateSet(string name);
        DateSet GetNamedDateSet(DateSetNamed namedDateSet);
        void SetNamedDateSet(string name, DateSet dateSet);
        void SetNamedDateSetId(string name, int id);
        int? GetNamedDateSetId(string name);
        string GetNamedDateSetName(int id);
        void Rename(string oldName, string newName);
        IEnumerable<string> GetSetNames();
    }
}
