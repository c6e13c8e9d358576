/*
 * Bundles everything in one license file: its file info, the licensed customer, the system license
 * period and the list of license objects. Only the list is created by the constructor, and the
 * other three stay null until set. ShowInfo prints just the file info, so FileInfo must be
 * assigned before calling it.
 */
using System;
using System.Collections.Generic;

namespace PRITANEX.License
{
    [Serializable]
    public class LicenseFile
    {
        private FileInfo            fileInfo;
        private LicensedCustomer    licenseCustomer;
        private LicenseSystemPeriod licenseSystemPeriod;
        private List<LicenseObject> licenseObjectList;

        public LicenseFile()
            : base()
        {
            licenseObjectList = new List<LicenseObject>();
        }

        public void Add(LicenseObject licenseObject)
        {
            // Objects are appended in call order with no check for duplicate ids or names.
            licenseObjectList.Add(licenseObject);
        }

        public void ShowInfo()
        {
            fileInfo.ShowInfo();
        }

        public FileInfo FileInfo
        {
            get { return fileInfo; }
            set { fileInfo = value; }
        }

        public LicensedCustomer LicensedCustomer
        {
            get { return licenseCustomer; }
            set { licenseCustomer = value; }
        }

        public LicenseSystemPeriod LicenseSystemPeriod
        {
            get { return licenseSystemPeriod; }
            set { licenseSystemPeriod = value; }
        }

        public List<LicenseObject> LicenseObjectList
        {
            get { return licenseObjectList; }
            set { licenseObjectList = value; }
        }
    }
}
