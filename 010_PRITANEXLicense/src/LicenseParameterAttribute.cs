/*
 * Base attribute for a single license parameter placed on a class, holding a name, id and
 * description. Several may sit on one class, and they are not inherited by subclasses. Instances
 * sort by parameter id through IComparable, and subclasses override GetLicenseParameter to turn
 * themselves into the matching DescriptionLicenseParameter.
 */
using System;

namespace PRITANEX.License
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class LicenseParameterAttribute : Attribute, IComparable
    {
        #region class variables

        protected String name;
        protected int    parameterId;
        protected String description;

        #endregion

        #region Ctor

        public LicenseParameterAttribute()
            : this(String.Empty, 0)
        {
        }

        public LicenseParameterAttribute(string name, int parameterId)
        {
            this.name        = name;
            this.description = "";
            this.parameterId = parameterId;
        }

        #endregion

        #region Properties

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

        #endregion

        #region Methods

        public virtual void ShowInfo()
        {
            Console.WriteLine("Name: {0} id: {1}", Name, parameterId);
            Console.WriteLine("Description: {0}", Description);
        }

        public virtual DescriptionLicenseParameter GetLicenseParameter()
        {
            // The base carries no value domain to describe and returns null, so the subclasses
            // supply the real conversion.
            return null;
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Orders by parameter id alone: ids 3 and 5 give -1, and equal ids give 0; obj must be
            // a LicenseParameterAttribute, or the cast throws InvalidCastException.
            LicenseParameterAttribute p = (LicenseParameterAttribute) obj;

            if (this.parameterId < p.parameterId)
            {
                return -1;
            }
            if (this.parameterId == p.parameterId)
            {
                return 0;
            }
            return 1;
        }

        #endregion
    }
}
