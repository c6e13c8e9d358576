/*
 * Keeps a registry of contract types, rule types and which rules apply to which contract type.
 * start first collects identifiers from every IContractControl component, then files each
 * IRuleControl identifier under every contract type it names that is already registered.
 * RegisterContract and RegisterRule extend the same collections later, and the query methods
 * return array copies of them. GetContract hands creation to the local contract control found by
 * the config's Uri.
 */
using Zalnebex.LanvoTo.ComponentBase;
using Zalnebex.LanvoTo.Component;
using LanvoTo.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvoTo.Component.Contracts
{
    public class ContractManager : ComponentBase, IComponentControl, IContractManager
    {
        public static string URI = "LanvoTo.zalnebex.se/Contracts/Manager";

        /// <summary>
        /// Keyed with ContractTypeEqualityComparer, so lookups match identifiers by that comparer
        /// rather than default equality; all three collections stay null until start runs, so every
        /// other public method needs start to have run first.
        /// </summary>
        private Dictionary<ContractTypeIdentifier, List<RuleTypeIdentifier>> compatibleTypeIndex;
        private List<ContractTypeIdentifier> contractTypes;
        private List<RuleTypeIdentifier> ruleTypes;

        public ContractManager()
            : base(URI, ComponentBase.Type.STATIC_COMPONENT, 10000u, 10000u) { }
        
        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            base.start();

            compatibleTypeIndex = new Dictionary<ContractTypeIdentifier, List<RuleTypeIdentifier>>(new ContractTypeEqualityComparer());
            contractTypes = new List<ContractTypeIdentifier>();
            ruleTypes = new List<RuleTypeIdentifier>();

            ContractTypeIdentifier id;
            // Contract types must all be indexed before the rule loop below looks them up;
            // Dictionary.Add throws if two controls return equal identifiers.
            foreach (var cc in m_cm.getComponents<IContractControl>())
            {
                id = cc.GetIdentifier();
                compatibleTypeIndex.Add(id, new List<RuleTypeIdentifier>());
                contractTypes.Add(id);
            }

            RuleTypeIdentifier ruleId;
            foreach (var rc in m_cm.getComponents<IRuleControl>())
            {
                ruleId = rc.GetIdentifier();

                foreach (var ct in rc.Contracts())
                {
                    // Rule types are indexed only after every contract type is registered; a contract
                    // type that no contract control supplied (the hourly contract, 005) is passed over.
                    List<RuleTypeIdentifier> compatible;
                    if (compatibleTypeIndex.TryGetValue(ct, out compatible))
                        compatible.Add(ruleId);
                }

                // Each rule control is listed here even if none of its contract types matched.
                ruleTypes.Add(ruleId);
            }
        }

        public override void stop(bool forced)
        {
            base.stop(forced);
        }

        public void RegisterContract(ContractTypeIdentifier id)
        {
            compatibleTypeIndex.Add(id, new List<RuleTypeIdentifier>());
            contractTypes.Add(id);
        }

        public void RegisterRule(ContractTypeIdentifier contractId, RuleTypeIdentifier ruleId)
        {
            // Throws KeyNotFoundException when contractId was never registered; the rule list is
            // deduplicated by Uri, so one rule registered for two contracts appears once in
            // GetRuleTypes().
            compatibleTypeIndex[contractId].Add(ruleId);
            if (!ruleTypes.Exists(r => r.Uri == ruleId.Uri))
                ruleTypes.Add(ruleId);
        }

        public ContractTypeIdentifier[] GetContractTypes()
        {
            return contractTypes.ToArray();
        }

        public RuleTypeIdentifier[] GetRuleTypes()
        {
            return ruleTypes.ToArray();
        }

        public RuleTypeIdentifier[] GetRuleTypes(ContractTypeIdentifier contractId)
        {
            return compatibleTypeIndex[contractId].ToArray();
        }

        public IContract GetContract(ContractConfig config)
        {
            var ctrl = base.getLocalComponent<IContractControl>(config.Uri);
            // A missing control raises ArgumentException naming the Uri instead of returning null.
            if (ctrl == null)
                throw new ArgumentException(string.Format("Contract {0} not found.", config.Uri));
            
            return ctrl.CreateContract(config);
        }
    }
}
