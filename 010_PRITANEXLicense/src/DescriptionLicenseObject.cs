/*
 * Holds the description of one license: its name, numeric id, version and a list of parameter
 * descriptions, as built by LicenseAttribute.GetDescriptionLicenseObject. Parameters are added one
 * at a time with AddParam or replaced as a whole through ParameterList. Verify first checks that
 * parameter ids are unique and then asks each parameter whether its default lies in its allowed
 * domain. ShowInfo prints the header and then every parameter, which runs each parameter's Valid
 * check again.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.License
{
    public class DescriptionLicenseObject
    {
        private String                      name;
        private int                         licenseId;
        private String                      description;
        private TSVersion                   version;
        private List<DescriptionLicenseParameter> paramList;

        public DescriptionLicenseObject()
            : base()
        {
            paramList = new List<DescriptionLicenseParameter>();
            version   = new TSVersion();
        }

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

        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        public TSVersion Version
        {
            get { return version; }
            set { version = value; }
        }

        public List<DescriptionLicenseParameter> ParameterList
        {
            get { return paramList; }
            set { paramList = value; }
        }

        public void AddParam(DescriptionLicenseParameter parameterDescription)
        {
            paramList.Add(parameterDescription);
        }

        private bool VerifyParameterId()
        {
            // Compares every pair once, and a list of zero or one parameter passes; ids 1, 4, 1
            // fail at the first and third entries.
            for (int i = 0; i < paramList.Count - 1; i++)
            {
                DescriptionLicenseParameter d = paramList[i];
                for (int j = i + 1; j < paramList.Count; j++)
                {
                    DescriptionLicenseParameter d1 = paramList[j];
                    if (d.ParameterId == d1.ParameterId)
                    {
                        Console.WriteLine("Parameter id not unique.");
                        return false;
                    }
                }
            }
            return true;
        }

        public int Verify()
        {
            // Returns 1 when any two parameters share an id, without checking the parameters
            // themselves, so a result of 1 comes both from a duplicate id and from exactly one
            // invalid parameter.
            if (!VerifyParameterId())
            {
                return 1;
            }
            int nrDiscreapancies = 0;
            // Every parameter is checked and each failure prints its own line; three parameters
            // with only the second out of range give 1, and 0 means all pass.
            foreach (DescriptionLicenseParameter d in paramList)
            {
                if (!d.Valid())
                {
                    nrDiscreapancies++;
                }
            }
            return nrDiscreapancies;
        }

        public virtual void ShowInfo()
        {
            Console.WriteLine("Licensename: {0}", Name);
            Console.WriteLine("Description: {0}", Description);
            Console.WriteLine("Version: {0}", Version.ToString());
            Console.WriteLine("ID: {0}", LicenseId);
            foreach (DescriptionLicenseParameter p in paramList)
            {
                p.ShowInfo();
            }
        }
    }
}
