/*
 * Represents one license entry as stored in a license file: name, numeric id, version, validity
 * period, license mode and a list of parameter values. It is marked Serializable, and its
 * parameter list carries XmlSerializer attributes. ToString gives a one-line summary of name, id,
 * validity and mode.
 */
using System;
using System.Xml.Serialization;

namespace PRITANEX.License
{
    /// <summary>
    ///     Summary description for License.
    /// </summary>
    [Serializable]
    public class LicenseObject
    {
        #region Ctor

        public LicenseObject()
        {
            paramList = new System.Collections.Generic.List<LicenseParam>();
        }

        #endregion

        #region Properties

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public int LicenseId
        {
            get { return licenseId; }
            set { licenseId = value; }
        }

        public TSVersion Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// ValidFrom and ValidTo are kept as plain text, and nothing in this class parses or
        /// compares them.
        /// </summary>
        public String ValidFrom
        {
            get { return validFrom; }
            set { validFrom = value; }
        }

        public String ValidTo
        {
            get { return validTo; }
            set { validTo = value; }
        }

        public LicenseMode LicenseMode
        {
            get { return licenseMode; }
            set { licenseMode = value; }
        }

        /// <summary>
        /// XmlSerializer writes the list under a ParamList element and names each item after its
        /// concrete type, so reading it back recreates LicenseParamEnum or LicenseParamNum objects.
        /// </summary>
        [XmlArray("ParamList"), XmlArrayItem("LicenseParamEnum", typeof (LicenseParamEnum)),
         XmlArrayItem("LicenseParamNum", typeof (LicenseParamNum))]
        public System.Collections.Generic.List<LicenseParam> ParamList
        {
            get { return paramList; }
            set { paramList = value; }
        }

        #endregion

        #region class variables

        private String name;
        private int    licenseId;
        private TSVersion version;
        private String    validFrom;
        private String    validTo;

        private LicenseMode                        licenseMode;
        private System.Collections.Generic.List<LicenseParam> paramList;

        #endregion

        #region Object overrides

        public override string ToString()
        {
            // Version and parameters are left out; name Report, id 7 and mode M give "License
            // object: Report - 7 Valid: " followed by the two validity strings and "License mode:
            // M".
            return String.Format
                ("License object: {0} - {1} Valid: {2} - {3} License mode: {4}",
                    Name, LicenseId, ValidFrom, ValidTo, LicenseMode );
        }

        #endregion
    }
}
