using System;

namespace PRITANEX.License
{
    /// <summary>
    /// This class will be used to find the Class Attributes 
    /// in a type (class-definition) like in LicenseName
    /// or LicenseParameterNum 
    /// </summary>
    public class FindLicenseObject
    {
        /// <summary>
        /// Set once in the constructor; the attribute scan reads the type directly and never
        /// consults this field.
        /// </summary>
        private Type type;
        private LicenseAttribute license;
        private System.Reflection.Assembly a;

        /// <summary>
        /// Initializes a new instance of the FindLicenseObject class
        /// This constructor will use the calling assembly as reference when
        /// searching for attributes. If this is a Class library that are not atttached to
        /// This assembly other Constructor FindLicenseObject(Type type, System.Reflection.Assembly assembly) must
        /// be used
        /// </summary>
        /// <param name="type">A Type class which will be scanned for licence attributes</param>
        public FindLicenseObject(Type type) : this(type, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the FindLicenseObject class
        /// </summary>
        /// <param name="type">A Type class which will be scanned for licence attributes</param>
        /// <param name="assembly">An assembly reference which contains the atttributes. User
        /// System.Reflection.Assembly.GetCallingAssembly() to get reference to the current assembly that
        /// are calling the library or Assembly.GetAssembly(Type) where this underlying type
        /// reprecents the class that are instantiating this class</param>
        public FindLicenseObject(Type type, System.Reflection.Assembly assembly)
        {
            // May be null when the one-argument constructor is used; nothing in this constructor
            // depends on it.
            this.a = assembly; 
            this.type = type;
            // Passing false skips inherited attributes, so a LicenseAttribute on a base class is
            // not found here.
            object[] attributes = type.GetCustomAttributes(false);

            if (attributes.Length > 0)
            {
                foreach (object attribute in attributes)
                {
                    // The first LicenseAttribute is stored on the next line, so any second one
                    // reaches this check and aborts construction.
                    if ((attribute is LicenseAttribute) && (license != null))
                    {
                        throw new Exception("More than ONE LicenseAttribute for one class not supported.");
                    }

                    if (attribute is LicenseAttribute)
                    {
                        license = attribute as LicenseAttribute;
                    }
                }

                if (license != null)
                {
                    // A second pass is needed because parameter attributes may appear before the
                    // LicenseAttribute in the returned array.
                    foreach (object attribute in attributes)
                    {
                        if (attribute is LicenseParameterNumAttribute || attribute is LicenseParameterEnumAttribute)
                        {
                            license.Add(attribute as LicenseParameterAttribute);
                        }
                    }

                    // Sorting follows every add so the parameter list order does not depend on
                    // attribute order.
                    license.SortParameterList();
                }
            }
        }

        /// <summary>
        /// Gets the license that match the class-type
        /// </summary>
        public LicenseAttribute License
        {
            // Null when the type carries no LicenseAttribute; parameter attributes alone are then
            // ignored.
            get { return license; }
        }
    }
}
