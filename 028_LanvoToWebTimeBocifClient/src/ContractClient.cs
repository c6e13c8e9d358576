/*
 * Reads contracts through the "contract" resource of the shared HTTP client, asking for the full
 * collection for a view period with the contract reason and registration reason group paths as the
 * include.
 */
using System;

namespace LanvoTo.WebTime.Bocif.Client
{
    public class ContractClient : ResourceClient<Contract>, IContractService
    {
        public ContractClient(HttpClient client) : base(client, "contract")
        {
        }

        #region IContractService

        Contract IContractService.CreateContract(OrganizationIdentifier oid, Contract contract, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        Contract[] IContractService.GetContracts(OrganizationIdentifier oid, Identifier[] contractIds, ViewPeriod period)
        {
            if (contractIds == null)
            {
                // With no identifiers the whole collection is read; the include is escaped as the
                // i query value, so the slash goes out as %2F, e.g.
                // contract?t=now&i=contractreason%2Fregistrationreasongroup.
                return this.Get(oid, period, "contractreason/registrationreasongroup");
            }

            throw new NotImplementedException();
        }

        void IContractService.UpdateContract(OrganizationIdentifier oid, Contract contract, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        void IContractService.DeleteContract(OrganizationIdentifier oid, Identifier contractId, ViewPeriod period)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
