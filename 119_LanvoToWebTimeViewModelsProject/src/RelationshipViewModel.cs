/*
 * Links two activities of a project and keeps its own Start and End following them: Start mirrors
 * the source activity's End, and End mirrors the target activity's Start, through property-change
 * registrations made when Source or Target is set. A relationship can also be created unresolved,
 * holding only WBS codes, and assigning Project then looks both activities up and wires them. Each
 * activity is told about the relationship through AddRelationship and RemoveRelationsip, so both
 * sides stay in step.
 */
using System;
using M3.Presentation.ViewModel;
using System.Linq;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class RelationshipViewModel : ViewModel, IProjectItem
    {
        private ProjectViewModel project;
        private ActivityViewModel source;
        private ActivityViewModel target;
        private RelationshipType type;
        private string initialSourceWbs;
        private string initialTargetWbs;

        /// <summary>
        /// Stores only the two WBS codes; no activity is looked up until Project is assigned, which
        /// calls Resolve.
        /// </summary>
        public static RelationshipViewModel CreateUnresolved(string source, string target)
        {
            return new RelationshipViewModel { initialSourceWbs = source, initialTargetWbs = target };
        }

        private DateTime start;
        private DateTime end;

        public System.Windows.Input.ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// New relationships default to FinishToStart. The delete command forwards to the owning
        /// project, so Project must be set before the command runs.
        /// </summary>
        public RelationshipViewModel()
        {
            this.Type = RelationshipType.FinishToStart;
            this.DeleteCommand = new DelegateCommand(() => this.Project.DeleteRelationship(this));
        }

        public ProjectViewModel Project
        {
            get
            {
                return this.project;
            }

            set
            {
                // The field is written before Resolve because Resolve reads this.project to find
                // the activities.
                this.project = value;
                this.Resolve();
                this.RaisePropertyChangedEvent("Project");
            }
        }

        public string ProjectItemType
        {
            get
            {
                return "Relationship";
            }
        }

        /// <summary>
        /// Runs only when a project and both pending codes are present. First throws if no activity
        /// has the code, so each code must exist in the project's activities before Project is
        /// assigned. Clearing the codes afterwards makes this one-shot: assigning Project again
        /// does not replace Source and Target.
        /// </summary>
        private void Resolve()
        {
            if (this.project != null && this.initialSourceWbs != null && this.initialTargetWbs != null)
            {
                this.Source = this.project.Activities.First(a => a.WbsCode == this.initialSourceWbs);
                this.Target = this.project.Activities.First(a => a.WbsCode == this.initialTargetWbs);
                this.initialSourceWbs = this.initialTargetWbs = null;
            }
        }

        #region Track source changes

        /// <summary>
        /// Called on assignment and whenever the source activity's End changes, so the relationship
        /// starts where the source ends.
        /// </summary>
        private void OnSourceEndChanged(DateTime end)
        {
            this.Start = end;
        }

        /// <summary>
        /// Likewise, the relationship ends where the target activity starts.
        /// </summary>
        private void OnTargetStartChanged(DateTime start)
        {
            this.End = start;
        }

        #endregion

        public DateTime Start
        {
            get
            {
                return this.start;
            }

            set
            {
                if (this.start != value)
                {
                    this.start = value;
                    this.RaisePropertyChangedEvent("Start");
                }
            }
        }

        public DateTime End
        {
            get
            {
                return this.end;
            }

            set
            {
                if (this.end != value)
                {
                    this.end = value;
                    this.RaisePropertyChangedEvent("End");
                }
            }
        }

        public ActivityViewModel Source
        {
            get
            {
                return this.source;
            }

            set
            {
                // The equality guard keeps a repeated assignment of the same activity from
                // registering the handler twice or adding the relationship again.
                if (this.source != value)
                {
                    this.source.UnregisterPropertyChanged(v => v.End, this.OnSourceEndChanged);
                    value.RegisterPropertyChanged(v => v.End, this.OnSourceEndChanged);

                    if (value != null)
                    {
                        value.AddRelationship(this);
                        // Syncs Start at once rather than waiting for the source's next End
                        // change.
                        this.OnSourceEndChanged(value.End);
                    }

                    if (this.source != null)
                    {
                        // The field is overwritten only after this, so the old activity is still
                        // reachable here to drop the relationship.
                        this.source.RemoveRelationsip(this);
                    }

                    this.source = value;
                    this.RaisePropertyChangedEvent("Source");
                }
            }
        }

        public ActivityViewModel Target
        {
            get
            {
                return this.target;
            }

            set
            {
                if (this.target != value)
                {
                    this.target.UnregisterPropertyChanged(v => v.Start, this.OnTargetStartChanged);
                    value.RegisterPropertyChanged(v => v.Start, this.OnTargetStartChanged);

                    if (value != null)
                    {
                        value.AddRelationship(this);
                        // Same as Source: End is taken from the new target's current Start.
                        this.OnTargetStartChanged(value.Start);
                    }

                    if (this.target != null)
                    {
                        this.target.RemoveRelationsip(this);
                    }

                    this.target = value;
                    this.RaisePropertyChangedEvent("Target");
                }
            }
        }

        public RelationshipType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                if (this.type != value)
                {
                    this.type = value;
                    this.RaisePropertyChangedEvent("Type");
                }
            }
        }
    }
}
