/*
 * Maps an Employee to six columns of an ExcelTable, each pairing a setter from a cell value with a
 * getter that reads the value back. The factory handed to the base builds an employee with a name
 * and one employment holding one resource membership. That is why the setters can write into Name,
 * Employments[0] and ResourceMemberships[0] without checking for null.
 */
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace ExcelClient
{
    /// <summary>
    /// The employee list: one row per employee with its first employment and membership; the first column holds the
    /// internal id, empty for a new employee.
    /// </summary>
    public class ExcelEmployeeTable : ExcelTable<Employee>
    {
        public ExcelEmployeeTable(string name)
            : base(name, () => new Employee { Name = new EmployeeName(), Employments = new[] { new Employment { ResourceMemberships = new[] { new ResourceMembership() } } } })
        {
            // A null cell clears Id; any other value becomes a single Identifier.
            AddColumn(new ExcelColumn<Employee, string>("Id", (e, v) => e.Id = v == null ? null : new[] { new Identifier { Value = v } }, e => e.Id.ToInternalId()));
            AddColumn(new ExcelColumn<Employee, string>("Anstnr", (e, v) => e.EmployeeNumber = v, e => e.EmployeeNumber));
            AddColumn(new ExcelColumn<Employee, string>("Förnamn", (e, v) => e.Name.FirstName = v, e => e.Name == null ? null : e.Name.FirstName));
            AddColumn(new ExcelColumn<Employee, string>("Efternamn", (e, v) => e.Name.LastName = v, e => e.Name == null ? null : e.Name.LastName));
            // The getter needs at least one employment, since First() throws on an empty array;
            // the factory's employee always has one.
            AddColumn(new ExcelColumn<Employee, string>("Avtal", (e, v) => e.Employments[0].Contract = v == null ? null : new Contract { Name = v },
                e => e.Employments.First().Contract == null ? null : e.Employments.First().Contract.Name));
            AddColumn(new ExcelColumn<Employee, string>("Enhet", (e, v) => e.Employments[0].ResourceMemberships[0].OrganizationalUnit = v == null ? null : new OrganizationalUnit { Id = new[] { new Identifier { Value = v } } },
                e => e.OrganizationalUnitIdOrNull()));
        }

        public OrganizationChoices Choices { get; set; }
    }
}
