/*
 * Declares license objects through attributes on classes that have no members; each class carries
 * only the attribute metadata. Each LicenseAttribute gives a license name, a number and a
 * description. Each LicenseParameterNumAttribute gives a parameter name, an index, a default value
 * and a minimum and maximum. MyViewPeriod.Test returns ViewPeriod.Always every time it is read.
 */
using PRITANEX.License;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Organization.Items.Services
{
    /// <summary>
    /// License with two numeric parameters. Index 1 allows 1 to 50000 with a default of 100. Index
    /// 2 allows 0 to 50000 with a default of 50, so it alone may be zero.
    /// </summary>
    [LicenseAttribute(
    	"Tidregistrering/Personregister",
    	10001,
    	Description = "Tidregistrering/Personregister: Licensen är nödvändig för att använda systemet. " +
    	               "Hur många personer som systemet kan användas för anges av parametern 'Antal anställda'."
    )]
    [LicenseParameterNumAttribute(
    	"Antal personer",
    	1,
    	DefaultValue = 100,
    	Description = "Parameter 'Antal personer' anger hur många anställda personer som tidredovisningsmodulen är licensierad för.", 
    	MinValue = 1, 
    	MaxValue = 50000
    )]
    [LicenseParameterNumAttribute(
    	"Antal vilande anställda",
    	2,
    	DefaultValue = 50,
    	Description = "Parameter 'Antal vilande anställda' anger hur många anställda personer som kan vara vilande i personregistret.", 
    	MinValue = 0, 
    	MaxValue = 50000
    )]
    public class DummyLicenseEmployments
    {
    }


	/// <summary>
	/// SimpleClientComponent.start passes this exact name to IsLicenseObjectValid when deciding
	/// whether to remove the cost-centre entry field group.
	/// </summary>
	[LicenseAttribute(
		"Delsystem: Kostnadsställesystemet",
		10005,
		Description = "Kostnadsställesystemet: Licensen är nödvändig för att använda Kostnadsställesystemet. " +
					   "Hur många personer som kan använda Kostnadsställesystemet anges av parametern 'Antal personer'."
	)]
	[LicenseParameterNumAttribute(
		"Antal personer",
		1,
		DefaultValue = 100,
		Description = "Parameter 'Antal personer' anger hur många personer som Kostnadsställesystemet är licensierat för.",
		MinValue = 1,
		MaxValue = 50000
	)]
	public class DummyLicenseCostCenter
	{
	}

	/// <summary>
	/// SimpleClientComponent.start passes this exact name to IsLicenseObjectValid when deciding
	/// whether to remove the project entry field group.
	/// </summary>
	[LicenseAttribute(
		"Delsystem: Projektsystemet",
		10006,
		Description = "Projektsystemet: Licensen är nödvändig för att använda Projektsystemet. " +
					   "Hur många personer som kan använda Projektsystemet anges av parametern 'Antal personer'."
	)]
	[LicenseParameterNumAttribute(
		"Antal personer",
		1,
		DefaultValue = 100,
		Description = "Parameter 'Antal personer' anger hur många personer som Projektsystemet är licensierat för.",
		MinValue = 1,
		MaxValue = 50000
	)]
	public class DummyLicenseProject
	{
	}

	/// <summary>
	/// Same single-parameter shape as the other subsystem licenses: index 1, 1 to 50000, default
	/// 100.
	/// </summary>
	[LicenseAttribute(
		"Delsystem: Schemaplanering",
		10007,
		Description = "Schemaplanering: Licensen är nödvändig för att använda Schemaplanering. " +
					   "Hur många personer som kan använda Schemaplanering anges av parametern 'Antal personer'."
	)]
	[LicenseParameterNumAttribute(
		"Antal personer",
		1,
		DefaultValue = 100,
		Description = "Parameter 'Antal personer' anger hur många personer som Schemaplanering är licensierat för.",
		MinValue = 1,
		MaxValue = 50000
	)]
	public class DummyLicenseSchedulePlan
	{
	}

	/// <summary>
	/// Same single-parameter shape again: index 1, 1 to 50000, default 100.
	/// </summary>
	[LicenseAttribute(
		"Delsystem: Personalliggare",
		10008,
		Description = "Personalliggarsystemet: Licensen är nödvändig för att använda Personalliggarsystemet. " +
					   "Hur många personer som kan använda Personalliggarsystemet anges av parametern 'Antal personer'."
	)]
	[LicenseParameterNumAttribute(
		"Antal personer",
		1,
		DefaultValue = 100,
		Description = "Parameter 'Antal personer' anger hur många personer som Personalliggarsystemet är licensierat för.",
		MinValue = 1,
		MaxValue = 50000
	)]
	public class DummyLicensePersonnelLedger
	{
	}

    /// <summary>
    /// Static property that always returns ViewPeriod.Always; the class holds no other state.
    /// </summary>
    public class MyViewPeriod
    {
        public static ViewPeriod Test
        {
            get { return ViewPeriod.Always; }
        }
    }
}
