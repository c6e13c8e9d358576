/*
 * Holds one shared set of rights groups keyed by name. The set is created lazily on the first
 * GetCollection call and seeded with two standard groups: one granting time registration and one
 * with the employee rights. Reset drops the instance, so the next GetCollection starts again from
 * only those two groups, and any group added through Add is lost. The indexer hands out the
 * RightsGroup for a role through CreateRightsGroup.Get.
 */
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import {
	public class RightsGroupCollection
	{
        // Static attributes
        private static RightsGroupCollection theInstance;

        // Non static attributes
        private Dictionary<string, CreateRightsGroup> groups;

        // Static methods 

        public static RightsGroupCollection GetCollection()
        {
            if (theInstance == null)
            {
                theInstance = new RightsGroupCollection();

            }
            return theInstance;

        }

        public static void Reset()
        {
            theInstance = null;
        }

        // Non static methods
        private RightsGroupCollection()
        {
            this.groups = new Dictionary<string, CreateRightsGroup>();
            this.CreateStandardRightsGroup();
        }

        private void CreateStandardRightsGroup()
        {
            CreateRightsGroup crg;

            crg = new CreateRightsGroup(Role_Registrate);
            crg.AddGranted(RightsAttribute.RegisterTime);
            this.groups.Add(crg.Name,crg);

            crg = new CreateRightsGroup(Role_Employee);
            crg.AddGranted(RightsAttribute.AccountBalance_Read);
            crg.AddGranted(RightsAttribute.AccessAbsence);
            crg.AddGranted(RightsAttribute.Registration_Delete);
            crg.AddGranted(RightsAttribute.Registration_Update);
            crg.AddGranted(RightsAttribute.Attest_SelfAttest);
            this.groups.Add(crg.Name, crg);
         
        }

        public static readonly string Role_Registrate = "Registrera";
        public static readonly string Role_Employee = "Anställd";


        public IEnumerable<CreateRightsGroup> List
        {
            get
            {
                return groups.Values;
            }
        }

        public void Add(CreateRightsGroup crg)
        {
            // Names must be unique: adding a group whose name already exists, including either
            // standard role, makes the dictionary throw ArgumentException.
            this.groups.Add(crg.Name,crg);
        }

        public RightsGroup this[string role]
        {
            get 
            {
                // An unknown role throws KeyNotFoundException.
                return this.groups[role].Get;
            }
        }

	}

    public class CreateRightsGroup
    {
        private string name;
        private bool isDefined;
        private List<RightsAttribute> granted;
        private List<RightsAttribute> denied;

        public CreateRightsGroup(string name)
        {
            this.name = name;
            this.isDefined = false;
            this.granted = new List<RightsAttribute>();
            this.denied = new List<RightsAttribute>();
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public void AddGranted(RightsAttribute attribute)
        {
            this.granted.Add(attribute);
        }

        public void AddDenied(RightsAttribute attribute)
        {
            this.denied.Add(attribute);
        }

        /// <summary>
        /// Only the first read returns the granted and denied arrays; that read marks the group as
        /// defined, and every later read returns a RightsGroup carrying the name alone. The arrays
        /// are copies taken at that read, so rights added afterwards are never handed out.
        /// </summary>
        public RightsGroup Get
        {
            get
            {
                if (this.isDefined == true)
                {
                    return new RightsGroup()
                    {
                        Name = this.name
                    };
                }

                this.isDefined = true;
                return new RightsGroup()
                {
                    Name = this.name,
                    Granted = this.granted.ToArray(),
                    Denied = this.denied.ToArray()
                };
 
            }
        }
    }
}
