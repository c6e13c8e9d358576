/*
 * Builds an Excel worksheet of employees fetched from BocifModel, optionally limited to one
 * organizational unit and its sub-units, and writes edited rows back to the model. The constructor
 * loads the lookup choices and employees into an ExcelEmployeeTable, writes it to the current
 * sheet, and puts a label and today's date in cells (0, 0) and (1, 0). Save reads the date back
 * from cell (1, 0) and uses it as the start of the period for every update. GetEmployees caches
 * its result in orgEmployees, and Save needs that cache to match edited rows to stored employees.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;

namespace ExcelClient
{
  using LanvoTo.WebTime;
  

  /// <summary>
  /// Treats two memberships as equal when Id.ToInternalInt() gives the same Value, and uses that
  /// Value as the hash, so hashing agrees with equality.
  /// </summary>
  public class ResourceMembershipIdEqualityComparer : IEqualityComparer<ResourceMembership>
  {
    /// <summary>
    /// The constructor is private, so callers share the single Instance.
    /// </summary>
    private ResourceMembershipIdEqualityComparer()
    {
    }

    public static readonly ResourceMembershipIdEqualityComparer Instance = new ResourceMembershipIdEqualityComparer();

    #region IEqualityComparer<ResourceMembership> Members

    public bool Equals(ResourceMembership x, ResourceMembership y)
    {
      var xId = x.Id.ToInternalInt();
      var yId = y.Id.ToInternalInt();
      return xId.Value == yId.Value;
    }

    public int GetHashCode(ResourceMembership obj)
    {
      var objId = obj.Id.ToInternalInt();
      return objId.Value;
    }

    #endregion IEqualityComparer<ResourceMembership> Members
  }

  public class WebTimeEmployeeList : IWebTimeExcelList
  {
    private ExcelEmployeeTable employeeTable;
    private string organizationalUnit;

    /// <summary>
    /// Cursor and ScreenUpdating are captured first and restored in finally, even if loading fails;
    /// IsValid stays false when an exception escapes.
    /// </summary>
    public WebTimeEmployeeList(string organizationalUnit, bool includeDescendants, DateTime? from, DateTime? to)
    {
      this.organizationalUnit = organizationalUnit;
      var worksheet = Globals.ThisAddIn.CurrentSheet;
      var screenUpdating = Globals.ThisAddIn.Application.ScreenUpdating;
      var cursor = Globals.ThisAddIn.Application.Cursor;
      try
      {
        Globals.ThisAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlWait;
        employeeTable = new ExcelEmployeeTable("Personallista");
        employeeTable.Choices = GetChoices();
        // Choices must be assigned first because its Units feed the unit filter; employees with no
        // employments are left out of the table.
        employeeTable.AddRowRange(from e in GetEmployees(new ViewPeriod(@from, to), organizationalUnit, includeDescendants, employeeTable.Choices.Units)
                                  where e.Employments.Any()
                                  select e);

        Globals.ThisAddIn.Application.ScreenUpdating = false;

          // The table is written at offset 1, and the date written below is the value Save later
          // reads as the update start date.
          employeeTable.WriteToSheet(worksheet, 1);
          worksheet.SetValue(0, 0, "Ändra från:", "@");
          worksheet.SetValue(1, 0, DateTime.Today, "yyyy-mm-dd");
          worksheet.GetCell(0, 0).EntireColumn.AutoFit();
          IsValid = true; // Signal ready for save
      }
      finally
      {
        Globals.ThisAddIn.Application.ScreenUpdating = screenUpdating;
        Globals.ThisAddIn.Application.Cursor = cursor;
      }
    }

    public bool IsValid { get; private set; }

    /// <summary>
    /// Splits on backslashes: the last segment becomes Name and earlier segments become Path,
    /// skipping repeats; "A\B\C" gives Name "C" and Path [A, B], and "A\A\C" gives Path [A].
    /// </summary>
    private static OrganizationalUnit GetOuFromPath(string pathString)
    {
      var pathParts = pathString.Split(new [] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
      var ancestors = new List<string>();
      var unit = new OrganizationalUnit() {};
      for (int i = 0; i < pathParts.Length; i++)
      {
        if (i == pathParts.Length-1)
        {
          unit.Name = pathParts[i];
        }
        else
        {
          if (! ancestors.Contains(pathParts[i]))
            ancestors.Add(pathParts[i]);
        }
      }
      unit.Path = ancestors.ToArray();
      return unit;
    }

    private string GetSchedule(ResourceMembership m)
    {
      // Returns the planned attendance schedule's name, or an empty string when Attendance.Item is
      // null.
      var schedule = m.PlannedSchedule.Attendance.Item;
      if (schedule != null)
        return schedule.Name;
      return string.Empty;
    }

    private List<Employee> orgEmployees;
    public IEnumerable<Employee> GetEmployees(ViewPeriod   viewPeriod, string organizationalUnit,
                                                bool         includeDescendants,
                                                IEnumerable<OrganizationalUnit> units)
    {
      // The include string requests each employment's contract, resource membership, planned
      // schedule and organizational unit, with details turned on.
      var employees = BocifModel.Current.Employees.GetAll(viewPeriod, "employment/contract|employment/resourcemembership/plannedschedule|employment/resourcemembership/organizationalunit", new Dictionary<string, string> {  { "details", "true" } });
      if (organizationalUnit != null)
      {
        var filteredUnits = FilterUnits(units, organizationalUnit, includeDescendants);
        // Employees with no unit id are dropped, and the rest are kept only if their unit id is in
        // the filtered set.
        employees = employees.Where(e => e.OrganizationalUnitIdOrNull() != null && filteredUnits.Contains(e.OrganizationalUnitIdOrNull())).ToArray();
      }

      // Save looks up existing employees in this list and adds newly created ones to it.
      orgEmployees = employees.ToList();
      return employees;
    }

    private HashSet<string> FilterUnits(IEnumerable<OrganizationalUnit> units, string baseUnitId, bool includeDescendants)
    {
      if (includeDescendants)
      {
        // The lambda is declared as null first so its body can call itself; it yields a unit, then
        // all of its descendants, depth first.
        Func<OrganizationalUnit, IEnumerable<OrganizationalUnit>> getUnits = null;
        getUnits = (ou) => new[] { ou }.Concat(ou.SubUnits != null ? ou.SubUnits.SelectMany(c => getUnits(c)) : new OrganizationalUnit[] { });
        // The base unit is searched for across the whole flattened tree, not only among the
        // top-level units.
        var baseUnit = units.SelectMany(ou => getUnits(ou)).FirstOrDefault(ou => ou.Id.ToInternalId() == baseUnitId);
        return new HashSet<string>(getUnits(baseUnit).Select(ou => ou.Id.ToInternalId()));
      }
      else
      {
        // Without descendants, the set holds only the given id, and no lookup is made in units.
        return new HashSet<string> { baseUnitId };
      }
    }

    public OrganizationChoices GetChoices()
    {
      return new OrganizationChoices
      {
        Contracts = (from c in BocifModel.Current.Contracts.GetAll() select c.Name).ToArray(),
        Schedules = (from s in BocifModel.Current.PlannedSchedules.GetAll() select s.Name).ToArray(),
        RightsGroups = (from r in BocifModel.Current.RightsGroups.GetAll() select r.Name).ToArray(),
        Units = BocifModel.Current.OrganizationalUnits.GetAll()
      };
    }

    public void Save()
    {
      if (employeeTable != null)
      {
        
        // Save does nothing unless the constructor finished, which is when IsValid is set.
        if (IsValid)
        {
          Exception ex = null;
          var cursor = Globals.ThisAddIn.Application.Cursor;
          try
          { 
            var index = 0;
            Globals.ThisAddIn.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlWait;
            var periodFrom = Globals.ThisAddIn.CurrentSheet.GetDateValue(1, 0);
            // A null end date makes the view period open-ended from the date in the sheet.
            var viewPeriod = new ViewPeriod(periodFrom, null);
            foreach (var row in employeeTable.Rows)
            {
              try
              { 
                // A row with no Id, or whose first Id has a null Value, is treated as a new
                // employee.
                if (row.Item.Id == null || row.Item.Id.First().Value == null)
                {
                  BocifModel.Current.Employees.Create(row.Item, ViewPeriod.NowUntilForever);
                  // The new employee is fetched again by "@" plus its employee number to learn its
                  // assigned ids; the row's first cell gets the id whose Source is empty.
                  var created = BocifModel.Current.Employees.Get("@" + row.Item.EmployeeNumber);
                  row.Item.Id = created.Id;
                  row.Row[0] = created.Id.FirstOrDefault(i => string.IsNullOrEmpty(i.Source)).Value;
                  orgEmployees.Add(created);
                }
                else
                {
                  // The first employment's id and its first membership's id are copied from the
                  // cached employee so the update targets the existing records.
                  var e = orgEmployees.First(o => o.Id.ToInternalInt().Value == row.Item.Id.ToInternalInt().Value);
                  row.Item.Employments[0].Id = e.Employments[0].Id;
                  row.Item.Employments[0].ResourceMemberships[0].Id = e.Employments[0].ResourceMemberships[0].Id; 
                  BocifModel.Current.Employees.Update(row.Item, row.Item.Id[0].Value, viewPeriod);
                  row.Row[0] = BocifModel.Current.Employees.Get("@" + row.Item.EmployeeNumber).Id.FirstOrDefault(i => string.IsNullOrEmpty(i.Source)).Value;
                }
              }
              catch (Exception e)
              {
                // A failing row gets a comment and the loop goes on with the next row; only the
                // last exception is kept.
                row.SetComment(string.Format("Fel vid uppdatering: {0}", e.Message));
                ex = e;
              }
              index++;
            }
          }
          catch (Exception e)
          {
            ex = e;
          }
          finally
          {
            Globals.ThisAddIn.Application.Cursor = cursor;
          }
          // A single message box reports the last error after all rows are processed.
          if (ex != null)
          {
            System.Windows.Forms.MessageBox.Show(string.Format("Fel vid uppdatering av personer.\r\n{0}", ex.Message));
          }
        }
      }
    }


  }

  /// <summary>
  /// The contracts, schedules and rights groups are kept as names only, while Units keeps whole
  /// units because the filter needs their ids and SubUnits.
  /// </summary>
  public class OrganizationChoices
  {
    public string[] Contracts { get; set; }
    public string[] Schedules { get; set; }
    public string[] RightsGroups { get; set; }

    public OrganizationalUnit[] Units { get; set; }
  }
}
