/*
 * Builds the set of payroll system types from the running components, then creates one payroll
 * system instance per configured payroll entry whose type name matches a known type. start() must
 * run before secondStart(), because it fills the name index from each IPayrollSystemControl
 * component and secondStart() looks up every entry from the payroll service in that index. Entries
 * with a null or unmatched type are logged and skipped. GetTypes exposes the discovered types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll;

namespace LanvoTo.Component.Payroll
{
    public class PayrollManager : Zalnebex.LanvoTo.ComponentBase.ComponentBase, IComponentControl, IPayrollManager
    {
        private static PRITANEX.Logger.Log log = PRITANEX.Logger.LogHandler.CreateLogger("payroll");
        private const string serviceUri = "LanvoTo.zalnebex.se/PayrollManager";

        /// <summary>
        /// The list keeps every identifier in discovery order, while nameIndex maps each type name
        /// to one identifier.
        /// </summary>
        private List<PayrollSystemTypeIdentifier> systemTypes;
        private Dictionary<string,PayrollSystemTypeIdentifier> nameIndex;

        private IPayrollService payrollService;
        private List<IPayrollSystem> instances;

        public PayrollManager()
            : base(serviceUri, Zalnebex.LanvoTo.ComponentBase.ComponentBase.Type.M3, 0, 0)
        {
            systemTypes = new List<PayrollSystemTypeIdentifier>();
            nameIndex = new Dictionary<string, PayrollSystemTypeIdentifier>();
            instances = new List<IPayrollSystem>();
        }

        public override void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            var systems = m_cm.getComponents<IPayrollSystemControl>();
            foreach (var system in systems)
            {
                var id = system.GetIdentifier();
                systemTypes.Add(id);
                // The indexer assignment means a repeated name replaces the earlier index entry
                // instead of throwing, though both identifiers stay in systemTypes.
                nameIndex[id.Name] = id;
            }
            base.start();
        }

        public override void secondStart()
        {
            payrollService = base.getLocalComponent<IPayrollService>("LanvoTo.zalnebex.se/Bocif/IPayrollService");

            var payrollSystems = payrollService.GetPayrollSystems(OrganizationIdentifier.Default, null, ViewPeriod.Now);
            foreach (var payroll in payrollSystems)
            {
                // The null test must come first, since Dictionary.ContainsKey throws on a null
                // key.
                if ( payroll.Type == null || !nameIndex.ContainsKey(payroll.Type) ) {
                    log.Warn(String.Format("Payroll system {0} not found.",payroll.Name));
                    continue;
                }
                
                var id = nameIndex[payroll.Type];

                if (id == null)
                    throw new ArgumentException(String.Format("Payroll system {0} not found.", payroll.Name));

                var system = base.getLocalComponent<IPayrollSystemControl>(id.Uri);
                // Each entry gets its own instance from the matching component, so two entries of
                // one type yield two instances.
                instances.Add(system.CreatePayrollSystem(payroll));

                log.Info("Payroll instance {0} of type {1} started.", payroll.Name, payroll.Type);
            }

            base.secondStart();
        }

        #region IPayrollManager

        public PayrollSystemTypeIdentifier[] GetTypes()
        {
            // ToArray returns a copy, so callers cannot change the internal list.
            return systemTypes.ToArray();
        }
        #endregion IPayrollManager
    }
}
