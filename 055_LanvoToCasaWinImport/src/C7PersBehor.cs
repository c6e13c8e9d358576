/*
 * Loads active employee rows joined with their authorization rows and builds the lookups the rest
 * of the import uses. Each valid row is attached to one EmployeeWithUnitList per employee id,
 * which keeps that employee's unit history as intervals sorted by start date. Rows that share an
 * employment number share one counter, so their generated employment numbers do not repeat. Each
 * row also registers its company, unit and terminal group, and the employee as a member of that
 * unit and group. The journal import reads GetUnit and SortedList, so rows must be added here
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime.Bocif;


namespace LanvoTo.CasaWin.Import
{
    public class C7PersBehor : C7Base
    {
        /// <summary>
        /// Holds only non-empty company codes; CreateSubsidiary builds subsidiaries from it.
        /// </summary>
        private Dictionary<string, SubsidiaryEntry> companyList;
 
        private UnitCollection units;

        /// <summary>
        /// Terminal groups keyed by TermGrp, each tracking the units that reference it.
        /// </summary>
        Dictionary<string, UnitGroup> persGroups;

        // Keeps track of current members of every unit
        Dictionary<KeyUnit, SortedList<string,EmployeeWithUnitList>> empListInUnit;
       
        // Keeps track of current members of every group
        Dictionary<string, SortedList<string, EmployeeWithUnitList>> empListInGroup;


        /// <summary>
        /// Main index by employee id, with one entry per distinct id, sorted by id for ordered
        /// enumeration through SortedList.
        /// </summary>
        SortedDictionary<string, EmployeeWithUnitList> empId2EmployeeWithUnitList;
        /// <summary>
        /// Holds only the first list created for each EmpNo; a later id with the same EmpNo gets
        /// its own list but reuses that list's EmploymentNumber.
        /// </summary>
        Dictionary<string, EmployeeWithUnitList> empNo2EmployeeWithUnitList;

        public C7PersBehor(IMaster master, string connectionString)
            : base(master, connectionString)
        {
           
            // c7delmark = 0 excludes marked rows. An employee with several authorization rows
            // yields one row for each, and each row adds an interval.
            this.CommandText = "select * from c7pers, c7pers_behor where c7pers.c7id = c7pers_behor.c7id and c7pers.c7delmark = 0";
            this.DateSetName = "C7PersBehor";
            this.companyList = new Dictionary<string, SubsidiaryEntry>();
            this.units = new UnitCollection();
            this.persGroups = new Dictionary<string, UnitGroup>();
            this.empListInUnit = new Dictionary<KeyUnit, SortedList<string,EmployeeWithUnitList>>();
            this.empListInGroup = new Dictionary<string, SortedList<string, EmployeeWithUnitList>>();
            this.empId2EmployeeWithUnitList = new SortedDictionary<string, EmployeeWithUnitList>();
            this.empNo2EmployeeWithUnitList = new Dictionary<string, EmployeeWithUnitList>();

        }

        /// <summary>
        /// Throws KeyNotFoundException when empId was never added, e.g. for a row rejected by Add,
        /// and passes on the exception from EmployeeWithUnitList.GetUnit when no interval covers
        /// time.
        /// </summary>
        public Unit GetUnit(String empId, DateTime time)
        {
            return this.empId2EmployeeWithUnitList[empId].GetUnit(time);
        }

        public override void Add(DataRow row)
        {
            C7PersRow pers = new C7PersRow(row);

            // A row is rejected when id, number or name is empty, or when company, contract and
            // attest area are all blank; rejected rows are logged and reach no index.
            if (pers.EmpId.Trim().Equals("") || pers.EmpNo.Trim().Equals("") || pers.Name.Equals("") ||
                (pers.Company.Trim().Equals("") == true && pers.Contract.Trim().Equals("") == true && pers.AttestArea.Trim().Equals("") == true))
            {

                this.master.log(new LogObject(
                    String.Format("Removed EmpEntry: id:{0}, empNo:{1}, name:{2}",
                   (pers.EmpId.Trim().Equals("")) ? "-" : pers.EmpId,
                   (pers.EmpNo.Trim().Equals("")) ? "-" : pers.EmpNo,
                   (pers.Name.Trim().Equals("")) ? "-" : pers.Name)));
                   
                return; // Removes person with no units or groups
                    
            }
            // There are three cases. A known id reuses its list and adds another interval. A new
            // id with a known EmpNo gets a new list that shares the earlier employee's counter.
            // Otherwise a fresh counter starting at 1 is used. Example: id A with number "100"
            // gets employment number "10001"; a later id B with number "100" then gets "10002".
            EmployeeWithUnitList empWithUnitList = null;
            if (empId2EmployeeWithUnitList.ContainsKey(pers.EmpId) == true)
            { 
                // om vi redan har en registrering av denna tidigare
                empWithUnitList = empId2EmployeeWithUnitList[pers.EmpId];
            }
            else if (empNo2EmployeeWithUnitList.ContainsKey(pers.EmpNo) == true)
            {
                // om vi redan har en registrering av denna tidigare
               
                empWithUnitList = empNo2EmployeeWithUnitList[pers.EmpNo];
                this.master.log(new LogObject(String.Format("Emp entry with same empNo found: {0} {1} {2} -> {3} {4} {5}",
                                    empWithUnitList.C7Pers.EmpId, empWithUnitList.C7Pers.EmpNo, empWithUnitList.C7Pers.Name,
                                    pers.EmpId, pers.EmpNo, pers.Name)));

                // The counter object is shared, so both lists advance the same EmploymentIndex;
                // the new id is not put into the EmpNo index, which keeps pointing at the first
                // list.
                empWithUnitList = new EmployeeWithUnitList(this.master, pers, this.empNo2EmployeeWithUnitList[pers.EmpNo].EmploymentNumber);
                this.empId2EmployeeWithUnitList.Add(pers.EmpId, empWithUnitList);
                
            }
            else
            {
                empWithUnitList = new EmployeeWithUnitList(this.master, pers, new EmploymentNumber());
                this.empId2EmployeeWithUnitList.Add(pers.EmpId, empWithUnitList);
                this.empNo2EmployeeWithUnitList.Add(pers.EmpNo, empWithUnitList);
            }

            // Memberships are registered even when the interval was rejected as reversed or as a
            // duplicate start, since Add does not report that outcome.
            empWithUnitList.Add(pers);
            this.Add(pers, empWithUnitList);
        }

        /// <summary>
        /// Registers company, unit, terminal group and memberships for one accepted row; the unit
        /// is added to UnitCollection before Items is read with the same key.
        /// </summary>
        public void Add(C7PersRow row, EmployeeWithUnitList empWithUnitList)
        {
            if (!companyList.ContainsKey(row.Company) && row.Company.Length > 0)
            {
                companyList.Add(row.Company, new SubsidiaryEntry(row.Company));
            }

            this.units.Add(row.Company, row.Contract, row.AttestArea);

            KeyUnit key = new KeyUnit(row.Company, row.Contract, row.AttestArea);
            Unit u  = this.units.Items[key];


            this.units.Add(key, row.TermGrp);

            // An existing group has its reference count raised and gets another Unit built from
            // the same key parts; a new group is created and gets its first Unit.
            if (persGroups.ContainsKey(row.TermGrp))
            {
                persGroups[row.TermGrp].IncrementRefCount();

                Unit unit = new Unit(u.Key.Ftg, u.Key.Avtal, u.Key.Attomr);
                persGroups[row.TermGrp].AddRef(unit);
            }
            else
            {
                Unit unit = new Unit(u.Key.Ftg, u.Key.Avtal, u.Key.Attomr);
                this.persGroups.Add(row.TermGrp, new UnitGroup(row.TermGrp));
                this.persGroups[row.TermGrp].AddRef(unit);
            }

            // add person to list of members in unit
            if (this.empListInUnit.ContainsKey(key) == false)
            {
                this.empListInUnit.Add(key, new SortedList<string, EmployeeWithUnitList>());
            }

            // An employee appears once per unit and once per group, keyed by employee id, however
            // many rows name that unit or group.
            SortedList<string, EmployeeWithUnitList> unitMembers = this.empListInUnit[key];
            if (unitMembers.ContainsKey(empWithUnitList.C7Pers.EmpId) == false)
            {
                unitMembers.Add(empWithUnitList.C7Pers.EmpId, empWithUnitList);
            }

            // add person to list of members in group
            if (this.empListInGroup.ContainsKey(row.TermGrp) == false)
            {
                this.empListInGroup.Add(row.TermGrp, new SortedList<string, EmployeeWithUnitList>());
            }

            SortedList<string, EmployeeWithUnitList> groupMembers = this.empListInGroup[row.TermGrp];
            if (groupMembers.ContainsKey(empWithUnitList.C7Pers.EmpId) == false)
            {
                groupMembers.Add(empWithUnitList.C7Pers.EmpId, empWithUnitList);
            }


        }

        public Dictionary<KeyUnit, SortedList<string, EmployeeWithUnitList>> EmpListInUnit
        {
            get
            {
                return this.empListInUnit;
            }
        }

     

        public Dictionary<string, SortedList<string, EmployeeWithUnitList>> EmpListInGroup
        {
            get
            {
                return this.empListInGroup;
            }
        }

          
        public Dictionary<string, UnitGroup> TermGroups
        {
            get 
            { 
                return persGroups;
            }
        }

        /// <summary>
        /// Builds a new sorted copy on each call; the groups inside are the same objects as in
        /// TermGroups.
        /// </summary>
        public SortedList<string,UnitGroup> SortedTermGroups
        {
            get 
            { 
                SortedList<string, UnitGroup> temp = new SortedList<string, UnitGroup>();

                foreach (KeyValuePair<string, UnitGroup> kvp in persGroups)
                {
                    temp.Add(kvp.Key, kvp.Value);
                }
                return temp;
            }
        }

        /// <summary>
        /// Returns the internal id index itself, not a copy.
        /// </summary>
        public SortedDictionary<string, EmployeeWithUnitList> SortedList
        {
            get { return this.empId2EmployeeWithUnitList; }
        }

        public UnitCollection Units
        {
            get
            {
                return this.units;
            }
        }

        /// <summary>
        /// Returns defaultCompany for any code not in the list, which includes the empty code.
        /// </summary>
        public LanvoTo.WebTime.Bocif.Subsidiary CreateSubsidiary(string company, LanvoTo.WebTime.Bocif.Subsidiary defaultCompany)
        {
            if (this.companyList.ContainsKey(company) == true)
            {
                SubsidiaryEntry entry = this.companyList[company];
                return entry.CreateSubsidiary();
            }
            return defaultCompany;
        }

        public Dictionary<String, SubsidiaryEntry> SubsidiaryList
        {
            get
            {
                return this.companyList;
            }
        }

    }

    /// <summary>
    /// Interval with nullable bounds, ordered by From alone so it can key the sorted interval list.
    /// </summary>
    public class HistoricInterval : IComparable<HistoricInterval>
    {
        private DateTime? from;
        private DateTime? to;

        public HistoricInterval(DateTime? from, DateTime? to)
        { 
            this.from = from;
            this.to = to;
        }

        public DateTime? From
        {
            get
            {
                return this.from;
            }
        }

        public DateTime? To
        {
            get
            {
                return this.to;
            }
        }
        
        /// <summary>
        /// A null From sorts before any date, two null starts compare equal, and To is never looked
        /// at, so two intervals that start on the same day but end on different days compare as
        /// equal.
        /// </summary>
        public int CompareTo(HistoricInterval other)
        {
            if (this.from != null && other.from != null)
                return this.from.Value.CompareTo(other.from.Value);
            else if (this.from == null && other.from == null)
            {
                return 0;
            }
            else if (this.from == null )
            {
                return -1;
            }
            else if (other.from == null)
            { 
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// One period of an employee: the unit held during it and the employment number generated for
    /// it.
    /// </summary>
    public class Employee2Unit
    {
        private HistoricInterval interval;
        private Unit unit;
        private string employmentNo;

        public Employee2Unit(HistoricInterval interval, Unit unit, string employmentNo)
        {
            this.interval = interval;
            this.unit = unit;
            this.employmentNo = employmentNo;
        }

        public Unit Unit
        {
            get
            {
                return unit;
            }
        }

        public HistoricInterval Interval
        {
            get
            {
                return interval;
            }
        }


        public string EmploymentNo
        {
            get { return employmentNo; }
        }
    }

    /// <summary>
    /// Mutable counter shared among all lists with the same EmpNo; it starts at 1 and advances each
    /// time an interval is accepted.
    /// </summary>
    public class EmploymentNumber
    {
        private int employmentIndex;

        public EmploymentNumber()
        {
            this.employmentIndex = 1;
        }
        public int EmploymentIndex
        {
            get 
            {
                return employmentIndex;
            }
            set 
            {
                employmentIndex = value;
            }
        }
    }
    /// <summary>
    /// Unit history of one employee id. The row passed to the constructor is kept as C7Pers and is
    /// used to create the Employee, while each Add call contributes one interval sorted by start
    /// date.
    /// </summary>
    public class EmployeeWithUnitList
    {
        C7PersRow c7Pers;
        
        SortedList<HistoricInterval, Employee2Unit> sortedList;
        IMaster master;

        EmploymentNumber employmentNumber;
        List<Permission> globalPermissions;

        public EmployeeWithUnitList(IMaster master, C7PersRow c7Pers, EmploymentNumber employmentNumber)
        {
            this.master = master;
            this.sortedList = new SortedList<HistoricInterval, Employee2Unit>();
            this.globalPermissions = new List<Permission>();
            this.c7Pers = c7Pers;
            this.employmentNumber = employmentNumber;
        }

        public EmploymentNumber EmploymentNumber
        {
            get
            {
                return employmentNumber;
            }
            set
            {
                employmentNumber = value;
            }

        }

        public void Add(C7PersRow c7Pers)
        {
            // From and To are compared in their CasaWin form, before conversion; a row whose From
            // is after its To is logged and skipped.
            if (c7Pers.From.CompareTo(c7Pers.To) > 0)
            {
                if (this.master != null)
                    this.master.log(new LogObject(String.Format("Employment interval wrong to is less than from ({0} > {1}). For employee {2}:{3}.",
                                                         c7Pers.From, c7Pers.To, c7Pers.EmpId, c7Pers.Name)));
                // Returning here leaves the shared counter untouched, so a rejected row uses up no
                // employment index.
                return;
            }


            DateTime to = ConvertCasaWinDate.CasaWinDate2DateTime(c7Pers.To);

            // Adding a day makes To exclusive, so a row ending on some day covers all of that day
            // in GetUnit; a To at or past EndOfTime is left unchanged.
            if (to < WebTimeDate.EndOfTime)
            {
                to = to.AddDays(1);
            }

            HistoricInterval interval = new HistoricInterval(ConvertCasaWinDate.CasaWinDate2DateTime(c7Pers.From), to);
            // The list is keyed by From only, so a row with an already used start date is logged
            // and skipped.
            if (this.sortedList.ContainsKey(interval))
            {
                if (this.master != null)
                    this.master.log(new LogObject(String.Format("Employment interval with same from ({0}) already exists. For employee {1}:{2}.",
                                                         c7Pers.From, c7Pers.EmpId, c7Pers.Name)));
                return;
            }
            // The employment number is EmpNo plus the two-digit counter, e.g. "1234" with index 1
            // gives "123401".
            Employee2Unit eu = new Employee2Unit(interval, new Unit(c7Pers.Company, c7Pers.Contract, c7Pers.AttestArea), c7Pers.EmpNo + this.employmentNumber.EmploymentIndex++.ToString("00"));
            this.sortedList.Add(interval, eu);
        }



        public SortedList<HistoricInterval, Employee2Unit> SortedList
        {
            get {
                return this.sortedList;
            }
        }


        /// <summary>
        /// Lazily yields, in start-date order, every period whose unit key compares equal to key.
        /// </summary>
        public IEnumerable<Employee2Unit> GetUnits(KeyUnit key)
        {
            foreach (Employee2Unit eu in this.sortedList.Values)
            {
                if (key.CompareTo(eu.Unit.Key) == 0)
                    yield return eu;
            }
        }

        /// <summary>
        /// Looks only at the period with the latest start, the last entry of the sorted list; an
        /// employee with no periods is never current.
        /// </summary>
        public bool IsCurrentUnit(KeyUnit keyUnit)
        {
            if (this.sortedList.Count > 0 && this.sortedList.Values[this.sortedList.Count - 1].Unit.Key.CompareTo(keyUnit) == 0)
                return true;
            return false;
        }

        public Employee CreateEmployee()
        {
            bool fullyRepresented = this.c7Pers.IsFullyRepresented;
            
            // Passes the live global permission list, so every permission added before this call
            // is included.
            Employee emp = this.c7Pers.CreateEmployee(GlobalPermissions());
            return emp;
        }

        public void AddGlobalPermission(Permission permission)
        {
            this.globalPermissions.Add(permission);
        }

        /// <summary>
        /// Returns the internal list itself; callers who add to it change what later CreateEmployee
        /// calls pass on.
        /// </summary>
        public List<Permission> GlobalPermissions()
        { 
            return this.globalPermissions;
        }

        public C7PersRow C7Pers
        {
            get
            {
                return this.c7Pers;
            }
        }

        /// <summary>
        /// From is inclusive and To is exclusive, so a time exactly at an interval's start matches it.
        /// Throws when no interval contains the time.
        /// </summary>
        public Unit GetUnit(DateTime time)
        {
            // Scans in start-date order and returns the first covering period, so with overlaps
            // the earliest start wins. A null bound makes the lifted comparison false, so such a
            // period never matches.
            foreach (Employee2Unit iu in this.sortedList.Values)
            {
                if (iu.Interval.From <= time && time < iu.Interval.To)
                {
                    return iu.Unit;
                }
            }
            throw new Exception("No interval found.");
        }
    }

    /// <summary>
    /// Orders by date first and by time of day only within the same date, e.g. a later date at
    /// 08:00 sorts after an earlier date at 17:00.
    /// </summary>
    public class KeyInterval : IComparable<KeyInterval>
    {
        private DateTime date;
        private TimeSpan time;

        public KeyInterval(DateTime d, TimeSpan t)
        {
            this.date = d;
            this.time = t;
        }

        public DateTime Date
        {
            get
            {
                return this.date;
            }
        }

        public TimeSpan Time
        {
            get
            {
                return this.time;
            }
        }
        
        public int CompareTo(KeyInterval other)
        {
            if (date.CompareTo(other.date) == 0)
                return time.CompareTo(other.time);
            return date.CompareTo(other.date);
        }
    }

}
