/*
 * Wraps a Contract so the UI can bind to its name and an id string taken from
 * ToInternalIdentifier, while keeping the original object for later requests.
 */
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif;

namespace SimTime.Framework
{
    public class SimContract
    {
        public string Name { get; private set; }
        public string Id { get; private set; }
        public Contract Contract { get; private set; }

        public SimContract(Contract contract)
        {
            Name = contract.Name;
            Id = contract.Id.ToInternalIdentifier().Value;
            Contract = contract;
        }
    }
}
