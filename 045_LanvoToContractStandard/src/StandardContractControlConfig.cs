/*
 * Contract configuration type for the standard contract; it passes its URI and config string
 * straight to ContractConfig.
 */
using System.Xml.Serialization;

using LanvoTo.Contracts;

namespace LanvoTo.Contract.Standard
{
    public class StandardContractControlConfig : ContractConfig
    {
        #region constructors

        public StandardContractControlConfig(string uri, string config)
            : base(uri, config)
        {
        }

        #endregion
    }
}
