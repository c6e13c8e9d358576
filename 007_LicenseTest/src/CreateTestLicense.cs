/*
 * Builds a sample license file in memory from fixed values, for the test program to serialize.
 * CreateT1 creates the file info, customer and system-period parts and appends three license
 * objects in order. It then passes each part to a Fill helper, which sets properties on the
 * instance it receives instead of returning a new one. Each object builder returns a fresh license
 * object with its own id, mode, validity range and parameter list.
 */
using System;
using PRITANEX.License;

namespace LicenseTest
{
    class CreateTestLicense
    {
        public static LicenseFile CreateT1()
        {
            LicenseFile l = new LicenseFile();
            // The Fill helpers only set properties on the objects passed to them, so each part
            // must be created here first or those calls would fail on null.
            l.FileInfo = new PRITANEX.License.FileInfo();
            l.LicensedCustomer = new LicensedCustomer();
            l.LicenseSystemPeriod = new LicenseSystemPeriod();

            LicenseObject lo = CreateLicenseObject();
            // Objects are appended in call order, so the list holds ids 10000, 10002 and 20001 in
            // that sequence.
            l.LicenseObjectList.Add(lo);

            lo = CreateLicenseObject2();
            l.LicenseObjectList.Add(lo);

            lo = CreateLicenseObject3();
            l.LicenseObjectList.Add(lo);

            FillCustomer(l.LicensedCustomer);
            FillFileInfo(l.FileInfo);
            FillLicenseSystemPeriod(l.LicenseSystemPeriod);

            return l;
        }

        public static LicenseObject CreateLicenseObject()
        {
            LicenseObject o = new LicenseObject();

            // This demo-mode object has no parameters, and its validity dates are yyyy-MM-dd
            // strings rather than date values.
            o.Name = "Prototyp/LicensedClass";
            o.LicenseId = 10000;
            o.LicenseMode = LicenseMode.LM_DEMO;
            o.ValidFrom = "2008-01-01";
            o.ValidTo = "2008-05-30";
            o.Version = new TSVersion();

            return o;
        }
        public static LicenseObject CreateLicenseObject2()
        {
            LicenseObject o = new LicenseObject();

            o.Name = "Prototyp/LicensedClass2";
            o.LicenseId = 10002;
            o.Version = new TSVersion();
            o.LicenseMode = LicenseMode.LM_STANDARD;
            o.ValidFrom = "2008-01-01";
            o.ValidTo = "2008-06-30";

            // The numeric value is given as a string through the Value property, and the parameter
            // ids run 0 and 1 within this object.
            LicenseParamNum prm = new LicenseParamNum();
            prm.Name = "Parameter 1";
            prm.ParameterId = 0;
            prm.Value = "123";
            o.ParamList.Add(prm);

            prm = new LicenseParamNum();
            prm.Name = "Parameter 2";
            prm.ParameterId = 1;
            prm.Value = "654";
            o.ParamList.Add(prm);

            return o;
        }
        public static LicenseObject CreateLicenseObject3()
        {
            LicenseObject o = new LicenseObject();

            o.Name = "Prototyp/LicensedAppClass";
            o.LicenseId = 20001;
            o.Version = new TSVersion();
            o.LicenseMode = LicenseMode.LM_DEBIT;
            o.ValidFrom = "2008-01-01";
            o.ValidTo = "2008-07-30";

            // Here the value goes to the constructor instead of Value, and the variable is typed
            // as LicenseParam so it can also hold the enum parameters below.
            LicenseParam prm = new LicenseParamNum("123");
            prm.Name = "Par 1";
            prm.ParameterId = 0;
            o.ParamList.Add(prm);

            prm = new LicenseParamNum("654");
            prm.Name = "Par 2";
            prm.ParameterId = 1;
            o.ParamList.Add(prm);

            prm = new LicenseParamNum("987");
            prm.Name = "Par 3";
            prm.ParameterId = 2;
            o.ParamList.Add(prm);


            // Ids continue at 3 after the numeric parameters, so all five parameters in this
            // object have distinct ids, 0 through 4.
            prm = new LicenseParamEnum("Orange");
            prm.Name = "Par 4";
            prm.ParameterId = 3;
            o.ParamList.Add(prm);

            prm = new LicenseParamEnum("Jaguar");
            prm.Name = "Par 5";
            prm.ParameterId = 4;
            o.ParamList.Add(prm);

            return o;
        }

        public static void FillLicenseSystemPeriod(LicenseSystemPeriod period)
        {
            // The system period spans the whole year, so it covers every object's range, the
            // latest of which ends on 2008-07-30.
            period.ValidFrom = "2008-01-01";
            period.ValidTo = "2008-12-31";
            period.LicenseMode = LicenseMode.LM_DEBIT;
        }
        public static void FillFileInfo(PRITANEX.License.FileInfo fileInfo)
        {
            // The file version is left at a default TSVersion, like each object's version.
            fileInfo.FileVersion = new TSVersion();
            fileInfo.ModuleName = "TSLicenseHandler";
            fileInfo.ProductName = "LanvoTo";
        }

        public static void FillCustomer(LicensedCustomer customer)
        {
            // All customer fields are strings, including the ones holding digits.
            customer.CustomerId = "9876";
            customer.CustomerName = "Sample Clock Company";
            customer.SiteId = "5432";
            customer.SiteLicenseId = "67";
            customer.SiteName = "Example office";
            customer.StreetAddress1 = "Examplestreet 1";
            customer.StreetAddress2 = "000 00 EXAMPLETOWN";
            customer.StreetAddress3 = "Sweden";
        }
    }
}
