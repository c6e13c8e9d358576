/*
 * Plain message classes that describe selection changes in the organization screen.
 * SelectedDetailView is raised and observed through ViewState by OrganizationViewModel to keep the
 * bottom tab in sync.
 */
namespace LanvoTo.Client.Advanced
{
    public class SelectedOuChangedMessage
    {
        public int? Id { get; set; }
    }

    public class SelectedEmployeeChangedMessage
    {
        public int? EmployeeId { get; set; }

        public int? EmploymentId { get; set; }

        public int? ResourceMembershipId { get; set; }

        /// <summary>
        /// Two messages are equal when all three nullable ids match, and in C# two nulls compare
        /// equal, so two messages with no selection at all are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var that = obj as SelectedEmployeeChangedMessage;
            if (that == null)
            {
                return false;
            }

            return this.EmployeeId == that.EmployeeId && this.EmploymentId == that.EmploymentId
                && this.ResourceMembershipId == that.ResourceMembershipId;
        }

        public override int GetHashCode()
        {
            // A null id hashes to 0, so Emp 5, Emt 5, Rm null gives 5 ^ 5 ^ 0 = 0, the same hash
            // as an all-null message; Equals still tells them apart.
            return this.EmployeeId.GetHashCode() ^ this.EmploymentId.GetHashCode() ^ this.ResourceMembershipId.GetHashCode();   
        }

        public override string ToString()
        {
            return string.Format("Emp: {0}, Emt: {1}, Rm: {2}", this.EmployeeId, this.EmploymentId, this.ResourceMembershipId);
        }
    }

    public class SelectedDetailView
    {
        public DetailView View { get; set; }
    }
}
