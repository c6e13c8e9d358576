using System;
using System.Xml.Serialization;

namespace PRITANEX.License
{
    /// <summary>
    /// This class is the base class for parameters, see LicenseParamNum or LicenseParamEnum
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(LicenseParamEnum))]
    [XmlInclude(typeof(LicenseParamNum))]
    public class LicenseParam
    {
        /// <summary>
        /// The XmlInclude attributes let XmlSerializer read and write the derived parameter types
        /// through this base type.
        /// </summary>
        private string name;
        /// <summary>
        /// Set by the caller; this class does not check it for uniqueness.
        /// </summary>
        private int parameterId;

        /// <summary>
        /// Gets or sets the name of the parameter
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the parameter
        /// </summary>
        public int ParameterId
        {
            get { return parameterId; }
            set { parameterId = value; }
        }
    }
}
