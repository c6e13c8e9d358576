/*
 * Hourly contract configuration whose constructor passes uri and config unchanged to its base
 * class.
 */
namespace LanvoTo.Contract.Hourly
{
    public class ContractHourlyConfig : LanvoTo.Contracts.ContractConfig
    {
        public ContractHourlyConfig(string uri, string config)
            : base(uri, config)
        {
        }
    }
}
