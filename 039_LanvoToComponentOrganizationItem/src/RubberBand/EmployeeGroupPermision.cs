/*
 * Plain data holder with public fields: an Identifier array, a long, a role name, an int and a
 * nullable int.
 */
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    public class EmployeeGroupPermision
    {
        public LanvoTo.WebTime.Bocif.Identifier[] EmployeeGroupId;
        public long virtualId;
        public string RoleName;
        public int fk_roleId;
        public int? fk_OU;
    }
}
