/*
 * Plain data holder that pairs an employee name with a role, the parent unit's identifiers and a
 * nullable fk_OU number.
 */
using System.Web;
using PRITANEX.Shared.Remoting;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using PRITANEX.Shared.Items;
using LanvoTo.WebTime.Bocif;


namespace LanvoTo.Component.Organization.Items.RubberBand
{
    public class EmployeePermisionInOu
    {
        
        public Identifier[] ParentOuId;

        public string Employee;

        public string Role;

        public int? fk_OU;
    }
}
