/*
 * Gathers the identifiers of the ICalcEngineControl components found through the component manager
 * when the component starts, and creates calculation engines by URI. GetCalcEngineTypes returns
 * entries only after start has run, because the list is filled only there. GetCalcEngine finds the
 * local control component named by the config's Uri and asks it to build the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalnebex.LanvoTo.Component;
using log = Zalnebex.LanvoTo.Component.LogObject;
using Zalnebex.LanvoTo.ComponentBase;
using LanvoTo.Contracts;

namespace LanvoTo.Component.CalcEngines
{
    public class CalcEngineManager : ComponentBase, IComponentControl, ICalcEngineManager
    {
        /// <summary>
        /// This identity is passed to the base constructor to register the component.
        /// </summary>
        public static string URI = "LanvoTo.zalnebex.se/CalcEngines/Manager";
        private List<CalcEngineTypeIdentifier> calcEngineTypes = new List<CalcEngineTypeIdentifier>();

        public CalcEngineManager()
            : base(URI, ComponentBase.Type.POJO, 10000u, 10000u)
        { }

        public override void setup(IMaster master, IComponentManager cm, log.Level logLevel, ulong logMask)
        {
            base.setup(master, cm, logLevel, logMask);
        }

        public override void start()
        {
            base.start();

            // find all calc engines, i.e all ICalcEngineControl components
            var engines = m_cm.getComponents<ICalcEngineControl>();
            foreach (var engine in engines)
            {
                var type = engine.GetIdentifier();
                // Identifiers keep the order in which the component manager returned the engines.
                calcEngineTypes.Add(type);
            }
        }

        public override void stop(bool forced)
        {
            base.stop(forced);
        }

        #region ICalcEngineManager Members

        void ICalcEngineManager.RegisterCalcEngine(CalcEngineTypeIdentifier id)
        {
            throw new NotSupportedException();
        }

        CalcEngineTypeIdentifier[] ICalcEngineManager.GetCalcEngineTypes()
        {
            // ToArray returns a new array, so callers cannot change the stored list.
            return calcEngineTypes.ToArray();
        }

        ICalcEngine ICalcEngineManager.GetCalcEngine(CalcEngineConfig config)
        {
            var identifier = base.getLocalComponent<ICalcEngineControl>(config.Uri);
            // An unknown Uri gives an ArgumentException rather than a null engine.
            if (identifier == null)
            {
                throw new ArgumentException(String.Format("CalcEngine {0} not found.", config.Uri));
            }
            return identifier.CreateCalcEngine(config);
        }

        #endregion
    }
}
