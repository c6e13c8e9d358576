using System;
using System.Xml.Serialization;
using LanvoTo.Payroll.Base;
using LanvoTo.Transformations;

namespace LanvoTo.Payroll.POL160
{
    [Serializable]
    public class POL160PayrollOptions 
    {
        /// <summary>
        /// Identity key for the settings editor, where it is hidden.
        /// </summary>
        public int? dummyId;

        /// <summary>
        /// User specific options
        /// </summary>
        public POL160PayrollSelection UserSelection;

        /// <summary>
        /// Base configuration
        /// </summary>
        public PayrollBaseConfig Config;

        /// <summary>
        /// The instance name of a specific system configuration
        /// </summary>
        public string InstanceName;

        /// <summary>
        /// A new instance on each access, so callers may change it without affecting other users of
        /// the default.
        /// </summary>
        public static POL160PayrollOptions Default
        {
            get
            {
                // Used when stored options cannot be read in either format, and for new entries
                // created in the editor.
                return new POL160PayrollOptions()
                {
                    InstanceName = "Parameters",
                    Config = PayrollBaseConfig.Default,
                    UserSelection = POL160PayrollSelection.Default
                };
            }

        }
    }
}
