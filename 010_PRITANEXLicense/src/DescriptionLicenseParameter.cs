/*
 * Describes a single license parameter as a name, id and description, plus a default value that
 * each subclass checks against its own domain: an inclusive integer range for the numeric kind, a
 * list of allowed names for the enum kind. The XmlInclude attributes let XmlSerializer write and
 * read the abstract base as either subclass. The base ShowInfo prints the shared fields together
 * with the result of Valid, and each subclass appends its own fields after it.
 */
using System;
using System.Xml.Serialization;

namespace PRITANEX.License
{
    [XmlInclude(typeof(DescriptionLicenseParameterEnum))]
    [XmlInclude(typeof(DescriptionLicenseParameterNum))]
    public abstract class DescriptionLicenseParameter
    {
        private String name;
        private int    parameterId;
        private String description;

        public DescriptionLicenseParameter()
        {
        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public int ParameterId
        {
            get { return parameterId; }
            set { parameterId = value; }
        }

        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Subclasses return whether the default value lies in their domain; both implementations
        /// here also print a line when it does not.
        /// </summary>
        public abstract bool Valid();

        public virtual void ShowInfo()
        {
            // Calls Valid, so an invalid parameter prints its failure message before this line.
            Console.WriteLine(
                "Name: {0} - id:{1} {2}", Name, parameterId, (Valid() ? "Valid" : "Not valid"));
            Console.WriteLine("Description: {0}", Description);
        }
    }

    public class DescriptionLicenseParameterNum : DescriptionLicenseParameter
    {
        private int defaultValue;
        private int minValue;
        private int maxValue;

        public DescriptionLicenseParameterNum()
            : base()
        {
            ;
        }

        public int DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public int MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }

        public override bool Valid()
        {
            // Both bounds are inclusive: with min 0 and max 10, a default of 10 passes and 11
            // fails, and a min above the max fails for every default.
            if ((MinValue <= DefaultValue) && (DefaultValue <= MaxValue))
            {
                return true;
            }
            Console.WriteLine("Num parameter {0} not valid", Name);
            return false;
        }

        public override void ShowInfo()
        {
            base.ShowInfo();
            Console.WriteLine("Default value: {0}", DefaultValue);
            Console.WriteLine("Min value: {0}", MinValue);
            Console.WriteLine("Max value: {0}", MaxValue);
        }
    }

    public class DescriptionLicenseParameterEnum : DescriptionLicenseParameter
    {
        private String             defaultValue;
        private System.Collections.Generic.List<string> domainValues;

        public DescriptionLicenseParameterEnum()
            : base()
        {
            // DomainValues has no setter, so callers fill this list in place.
            domainValues = new System.Collections.Generic.List<String>();
        }

        public String DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public System.Collections.Generic.List<string> DomainValues
        {
            get { return domainValues; }
        }

        public override bool Valid()
        {
            // string.Equals compares case-sensitively and ordinally, and an empty domain or a null
            // default never matches; with domain Basic, Pro a default of "Pro" passes and "pro"
            // fails.
            foreach (string s in domainValues)
            {
                if (s.Equals(defaultValue))
                {
                    return true;
                }
            }
            Console.WriteLine("Enum parameter {0} not valid", Name);
            return false;
        }

        public override void ShowInfo()
        {
            base.ShowInfo();
            Console.WriteLine("Default value: {0}", DefaultValue);
            foreach (string s in domainValues)
            {
                Console.WriteLine("Val: {0}", s);
            }
        }
    }
}
