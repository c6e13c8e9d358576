/*
 * Describes an integer license parameter with a default and an inclusive min and max, and converts
 * it into a DescriptionLicenseParameterNum. The bounds are held within plus or minus 1073741823,
 * which is 2^30 - 1, so any difference between max and min stays within an int. The setters refuse
 * values outside that band, and the constructor starts with the widest allowed range.
 */
using System;

namespace PRITANEX.License
{
    /// <summary>
    ///     Summary description for LicenseNumParameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class LicenseParameterNumAttribute : LicenseParameterAttribute
    {
        #region class variables

        private const int OurMaxInt = +1073741823; //Had to chose smaller numbers than max int
        private const int OurMinInt = -1073741823; //due to that the user sometimes only want's+/- 
        //(+ is the most important) sign a number.

        private int defaultValue;
        private int minValue;
        private int maxValue;

        #endregion

        #region Ctor

        public LicenseParameterNumAttribute()
            : this(String.Empty, 0)
        {
        }

        public LicenseParameterNumAttribute(string name, int parameterId)
            : base(name, parameterId)
        {
            // A new parameter defaults to 0 within the full band from -1073741823 to +1073741823.
            defaultValue = 0;
            minValue = OurMinInt;
            maxValue = OurMaxInt;

            // With these bounds max - min is 2147483646, one below Int32.MaxValue, so the check
            // passes for the starting range.
            uint range = (uint) (maxValue - minValue);

            if (range > System.Int32.MaxValue)
            {
                throw new Exception("Parameters to big for GUI component in License manager.");
            }
        }

        #endregion

        #region Methods

        public override void ShowInfo()
        {
            base.ShowInfo();
            Console.WriteLine("Default value: {0}", DefaultValue);
            Console.WriteLine("Min value: {0}", MinValue);
            Console.WriteLine("Max value: {0}", MaxValue);
        }

        #endregion

        #region Properties

        public int DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public int MinValue
        {
            get { return minValue; }
            set
            {
                // Only the lower limit is checked and MaxValue is not consulted, so a min above
                // the max is accepted here and shows up later when Valid on the description
                // returns false.
                if (value < OurMinInt)
                {
                    throw new Exception
                        ("Min value has to be greater than or equal to " + OurMinInt);
                }
                minValue = value;
            }
        }

        public int MaxValue
        {
            get { return maxValue; }
            set
            {
                if (value > OurMaxInt)
                {
                    throw new Exception
                        ("Max value has to be less than or equal to " + OurMaxInt);
                }
                maxValue = value;
            }
        }

        #endregion

        #region Methods

        public override DescriptionLicenseParameter GetLicenseParameter()
        {
            DescriptionLicenseParameterNum d = new DescriptionLicenseParameterNum();

            // Assignment order does not matter, because the description type's setters do no range
            // checks.
            d.DefaultValue = DefaultValue;
            d.Description = Description;
            d.MaxValue = MaxValue;
            d.MinValue = MinValue;
            d.Name = Name;
            d.ParameterId = ParameterId;

            return d;
        }

        #endregion
    }
}
