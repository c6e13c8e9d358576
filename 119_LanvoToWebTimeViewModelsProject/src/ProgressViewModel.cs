/*
 * Holds one progress entry of an activity (resource, time, type, amount, comment) for binding. It
 * can be created with only a resource name, which is resolved to a ResourceViewModel once a
 * Project is assigned. Setters raise change events on every assignment, even when the value is
 * unchanged, and deletion is forwarded to the Project.
 */
using System;
using System.Linq;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class ProgressViewModel : ViewModel, IProjectItem
    {
        /// <summary>
        /// The name is kept in initialResourceName, and Resource stays null until the Project
        /// setter runs Resolve. The object initializer runs after the constructor, so the given
        /// comment replaces the constructor's empty default.
        /// </summary>
        public static ProgressViewModel CreateUnresolved(string resource, DateTime time, ProgressType type, double amount, string comment)
        {
            return new ProgressViewModel {
                initialResourceName = resource,
                time = time,
                type = type,
                amount = amount,
                comment = comment
            };
        }

        public ProgressViewModel()
        {
            this.DeleteProgressCommand = new DelegateCommand(() => this.Project.DeleteActivityProgress(this));

            comment = string.Empty;
        }
        #region Commands
        public System.Windows.Input.ICommand DeleteProgressCommand { get; private set; }
        #endregion

        /// <summary>
        /// Takes the first project resource whose Name equals the stored name, then clears the name
        /// so the lookup happens at most once. LINQ's First throws InvalidOperationException when
        /// no resource matches, and the name is then kept.
        /// </summary>
        private void Resolve()
        {
            if (initialResourceName != null)
            {
                resource = this.Project.Resources.First(r => r.Name == initialResourceName);
                initialResourceName = null;
            }
        }
        #region Basic
        private ProjectViewModel project;
        /// <summary>
        /// The Project change event is raised before Resolve. Resolve writes the resource field
        /// directly, so no Resource change event accompanies the resolution.
        /// </summary>
        public ProjectViewModel Project { get { return this.project; }
            set {
                this.project = value;
                RaisePropertyChangedEvent("Project");
                Resolve();
            }
        }
        #endregion
        #region Model
        private ActivityViewModel activity;
        public ActivityViewModel Activity { get { return this.activity; }
            set {
                this.activity = value;
                this.RaisePropertyChangedEvent("Activity");
            }
        }
        #endregion
        #region XML
        private string initialResourceName;
        private ResourceViewModel resource;
        #endregion
        #region Data
        public ResourceViewModel Resource { get { return this.resource; }
            set {
                this.resource = value;
                this.RaisePropertyChangedEvent("Resource");
            }
        }
        private DateTime time;
        public DateTime Time { get { return this.time; }
            set {
                this.time = value;
                this.RaisePropertyChangedEvent("Time");
            }
        }

        private ProgressType type;
        public ProgressType ProgressType { get { return this.type; }
            set {
                this.type = value;
                this.RaisePropertyChangedEvent("ProgressType");
            }
        }
        private double amount;
        public double Amount { get { return this.amount; }
            set {
                this.amount = value;
                this.RaisePropertyChangedEvent("Amount");
            }
        }

        private string comment;
        public string Comment { get { return this.comment; }
            set {
                this.comment = value;
                this.RaisePropertyChangedEvent("Comment");
            }
        }
        #endregion

        public string ProjectItemType { get { return "Progress"; } }
    }
}
