/*
 * Wraps a data-model Project for list display, exposing its fields as read-only properties.
 * Optional fields come from the project's Specified flags, and ToString builds the display text
 * from Name and Description.
 */
using System;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public class ProjectListViewModel : ViewModel
    {
        private Project project;
        private string[] ouPath;

        public ProjectListViewModel(ViewModel parent, Project project, string[] ouPath) :
            base(parent, true)
        {
            this.project = project;
            this.ouPath = ouPath;
        }

        public override string ToString()
        {
            // Example: Name "X" with Description "Y" shows "X (Y)"; a blank Description, or one
            // equal to Name, shows "X".
            if (!string.IsNullOrWhiteSpace(this.Description) && this.Name != this.Description)
                return string.Format("{0} ({1})", this.Name, this.Description);
            return this.Name;
        }

        internal int? Id
        {
            get
            {
                // The project identifier is converted to a nullable int; the organization project
                // list matches items and selections by this value.
                return project.Id.ToInternalInt();
            }
        }

        public string Name
        {
            get
            {
                return this.project.Name;
            }
        }

        public ProjectStatusViewModel Status
        {
            get
            {
                return ProjectStatusViewModel.ConvertFromBocif(this.project.Status);
            }
        }

        public string Description
        {
            get
            {
                return this.project.Description;
            }
        }

        public string TerminalCode
        {
            get
            {
                return this.project.TerminalCode;
            }
        }

        public DateTime? CreatedAt
        {
            get
            {
                // Null when the creation time is not marked as specified.
                return this.project.CreatedAtSpecified ? this.project.CreatedAt : (DateTime?)null;
            }
        }

        public DateTime? From
        {
            get
            {
                // An unset start becomes DateTime.MinValue and an unset end DateTime.MaxValue, so
                // From and To never return null.
                return this.project.StartSpecified ? this.project.Start : DateTime.MinValue;
            }
        }

        public DateTime? To
        {
            get
            {
                return this.project.EndSpecified ? this.project.End : DateTime.MaxValue;
            }
        }

        public bool IsHidden
        {
            get
            {
                // False when the hidden flag is not marked as specified.
                return this.project.IsHiddenSpecified ? this.project.IsHidden : false;
            }
        }

        public OrganizationalUnit ParentUnit
        {
            get
            {
                return this.project.OrganizationalUnit;
            }
        }
    }
}
