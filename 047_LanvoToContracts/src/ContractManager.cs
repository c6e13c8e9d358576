/*
 * Declares how contract and rule types are identified and obtained: a control describes one
 * contract type and builds an IContract from a ContractConfig, while a manager registers contract
 * types and rules under them and resolves a config to a contract. Identifiers carry Name, Uri and
 * Version, but ContractTypeEqualityComparer keys them on Uri alone.
 */
using System;
using System.Collections.Generic;

namespace LanvoTo.Contracts {
    [Serializable]
    public class RuleTypeIdentifier {
        public string Name { get; set; }
        public string Uri { get; set; }
        public string Version { get; set; }
    }

    [Serializable]
    public class ContractTypeIdentifier {
        public string Name { get; set; }
        public string Uri { get; set; }
        public string Version { get; set; }
    }

    public class ContractTypeEqualityComparer : IEqualityComparer<ContractTypeIdentifier> {
        #region IEqualityComparer<ContractTypeIdentifier> Members

        /// <summary>
        /// Only Uri is compared, so identifiers that differ just in Name or Version count as the
        /// same key; x and y must be non-null.
        /// </summary>
        public bool Equals(ContractTypeIdentifier x, ContractTypeIdentifier y) {
            return x.Uri == y.Uri;
        }

        /// <summary>
        /// Hashes Uri alone to match Equals; a null Uri throws NullReferenceException here.
        /// </summary>
        public int GetHashCode(ContractTypeIdentifier obj) {
            return obj.Uri.GetHashCode();
        }

        #endregion
    }

    public interface IContractControl {
        ContractTypeIdentifier GetIdentifier();
        IContract CreateContract(ContractConfig config);
    }

    public interface IContractManager {
        void RegisterContract(ContractTypeIdentifier id);
        void RegisterRule(ContractTypeIdentifier contractId, RuleTypeIdentifier ruleId);
        ContractTypeIdentifier[] GetContractTypes();
        RuleTypeIdentifier[] GetRuleTypes();
        RuleTypeIdentifier[] GetRuleTypes(ContractTypeIdentifier contractId);
        IContract GetContract(ContractConfig config);
    }
}
