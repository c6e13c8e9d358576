/*
 * Describes a license parameter whose allowed values are the member names of an enum type, and
 * converts it into a DescriptionLicenseParameterEnum. The domain is read by reflection from
 * EnumType at conversion time, while the default is kept as a name string and compared against
 * that domain later by Valid.
 */
using System;
using System.Reflection;

namespace PRITANEX.License
{
    /// <summary>
    ///     Summary description for LicenseEnumParameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class LicenseParameterEnumAttribute : LicenseParameterAttribute
    {
        #region class variables

        private String defaultValue;

        private Type enumType;

        #endregion

        #region Ctor

        public LicenseParameterEnumAttribute()
            : this(String.Empty, 0)
        {
        }

        public LicenseParameterEnumAttribute(string name, int parameterId)
            : base(name, parameterId)
        {
            enumType = null;
        }

        #endregion

        #region Methods

        public override void ShowInfo()
        {
            base.ShowInfo();
        }

        #endregion

        #region Properties

        public Type EnumType
        {
            get { return enumType; }
            set { enumType = value; }
        }

        public String DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        #endregion

        #region Methods

        public override DescriptionLicenseParameter GetLicenseParameter()
        {
            DescriptionLicenseParameterEnum dLicPEnum = new DescriptionLicenseParameterEnum();
            dLicPEnum.Name = Name;
            dLicPEnum.ParameterId = ParameterId;
            dLicPEnum.Description = Description;
            dLicPEnum.DefaultValue = DefaultValue;

            // EnumType must be set before this call. For an enum, GetFields returns the public
            // static member fields plus the instance field value__, which holds the underlying
            // number; skipping value__ leaves only the member names, so an enum with Basic and Pro
            // gives the domain Basic, Pro.
            FieldInfo[] fiArr = EnumType.GetFields();

            foreach (FieldInfo fi in fiArr)
            {
                if (!fi.Name.Equals("value__"))
                {
                    dLicPEnum.DomainValues.Add(fi.Name);
                }
            }

            return dLicPEnum;
        }

        #endregion
    }
}
