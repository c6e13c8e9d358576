/*
 * Two fixed account groups for project time and project unit accounts. Each builds its own
 * standard group with totals hidden and the matching type, starts expanded, and takes its display
 * name from a localization key.
 */
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels
{
    public class ProjectAccountGroupModel : CorrectionStandardAccountGroupModel
    {
        public ProjectAccountGroupModel(ViewModel parent, List<CorrectionAccountModel> accounts)
            : base(parent, new StandardAccountGroup{ShowTotal = false, Type = StandardAccountType.Project}, accounts, false)
        {
            IsExpanded = true;
        }

        public string Name
        {
            // The name is looked up on each read, not cached.
            get { return Localization.GetString("Text-StandardAccount-Project"); }
        }
    }

    public class ProjectUnitAccountGroupModel : CorrectionStandardAccountGroupModel
    {
        public ProjectUnitAccountGroupModel(ViewModel parent, List<CorrectionAccountModel> accounts)
            : base(parent, new StandardAccountGroup{ShowTotal = false, Type = StandardAccountType.ProjectUnit}, accounts, false)
        {
            IsExpanded = true;
        }

        public string Name
        {
            get { return Localization.GetString("Text-StandardAccount-ProjectUnit"); }
        }
    }
}
