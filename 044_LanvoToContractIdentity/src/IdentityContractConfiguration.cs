/*
 * Defines the serializable contract configuration and its factory defaults. Durations are kept as
 * strings encoded with XmlConvert.ToString(TimeSpan), so reading them back as TimeSpan needs the
 * matching XmlConvert.ToTimeSpan. The two account arrays hold the rows edited through the
 * cost-centre and project account list editors. The three StoreInterval flags sit beside the
 * project list.
 */
using System;
using System.Xml.Serialization;

namespace LanvoTo.Contract.Identity
{
    [Serializable]
    public class IdentityContractConfiguration
    {
        /// <summary>
        /// Returns a new instance on every access, so callers may change the result without
        /// affecting later defaults. The durations encode as XML durations: 5 minutes becomes
        /// "PT5M", 13 hours "PT13H" and 36 hours "P1DT12H". Fields not set here keep their type
        /// defaults: the tolerance IsActive flag and the three StoreInterval flags are false, and
        /// both account arrays are null.
        /// </summary>
        public static IdentityContractConfiguration Default
        {
            get
            {
                return new IdentityContractConfiguration() 
                {
                    dummyId = 1,
                    IdentityContractConfigurationWorkHours = new IdentityContractConfigurationWorkHours
                    {
                        WorkHoursPerWeek = 39.5M
                    },
                    RegistrationOptions = new RegistrationOptionsXMLCoded
                    {
                        MinimumTimeBetweenRegistrations = System.Xml.XmlConvert.ToString(TimeSpan.FromMinutes(5)),
                        RangeBeforeInterval = System.Xml.XmlConvert.ToString(TimeSpan.FromHours(4)),
                        RangeAfterInterval = System.Xml.XmlConvert.ToString(TimeSpan.FromHours(4)),
                        RangeAfterRegistration = System.Xml.XmlConvert.ToString(TimeSpan.FromHours(13)),
                        ActivateCalcFromFirstWP = false
                    },

                    RegistrationToleranceInterval = new IdentitiyContractRegistrationToleranceInterval
                    {
                        T0 = new ToleranceRange
                        {
                            minus = System.Xml.XmlConvert.ToString(TimeSpan.FromMinutes(3)),
                            plus = System.Xml.XmlConvert.ToString(TimeSpan.FromMinutes(5))
                        },
                        T1 = new ToleranceRange
                        {
                            minus = System.Xml.XmlConvert.ToString(TimeSpan.FromMinutes(3)),
                            plus = System.Xml.XmlConvert.ToString(TimeSpan.FromMinutes(5))
                        }
                    },

                    WorkDayOptions = new WorkDayOptionsXMLCoded
                    {
                        MaxFreePeriodDuringWorkDay = System.Xml.XmlConvert.ToString(TimeSpan.FromHours(4)),
                        MaxWorkDayLength = System.Xml.XmlConvert.ToString(TimeSpan.FromHours(13)),
                        MinDailyRestingPeriod = System.Xml.XmlConvert.ToString(TimeSpan.FromHours(11)),
                        MinWeeklyRestPeriod = System.Xml.XmlConvert.ToString(TimeSpan.FromHours(36))
                    }
                };
            }
        }



        public int dummyId;

        /// <summary>
        /// Tillåtet intervall för avvikelser från standardvärde från kontraktet
        /// </summary>
        public IdentitiyContractRegistrationToleranceInterval RegistrationToleranceInterval;


        /// <summary>
        /// Bestämmer giltighetsområde för när en registrering skall anses höra till aktuellt intervall med avvikelse från lämpligt starttid/sluttid.
        /// </summary>
        public RegistrationOptionsXMLCoded RegistrationOptions;

        /// <summary>
        /// Inställningar för hur välen avtalsregler och dess rekommendationer skall användas 
        /// </summary>
        public WorkDayOptionsXMLCoded WorkDayOptions;



        /// <summary>
        /// Weekly hours. Default uses 39.5, which is stored as a decimal so the half hour is exact.
        /// </summary>
        public IdentityContractConfigurationWorkHours IdentityContractConfigurationWorkHours;


        /// <summary>
        /// Lista över konton som skall bokas på avvikande kostnadställe.
        /// </summary>
        public DifferentCostCenterAccount[] differentCostCenterAccounts;


        /// <summary>
        /// All three flags are false in Default, and accountList is null there until rows are
        /// added.
        /// </summary>
        public bool StoreIntervalWithAllAccounts;
        public bool StoreIntervalWithAllAccountsInAccountList;
        public bool StoreIntervalWithAllAccountsButAccountsInAccountList;
        public ProjectAccount[] accountList;

    }
}
