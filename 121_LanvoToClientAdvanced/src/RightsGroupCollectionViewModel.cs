/*
 * Holds the list for picking a rights group and opens the editing dialog. OnRefresh clears the
 * list and loads all groups in the background. OnRightsGroupsLoaded refills it sorted by name,
 * then adds a separator and the new-group placeholder. The open dialog is kept in a field so the
 * child's save, delete and cancel callbacks can close it through CloseWindow, which then reloads
 * the list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using Controls = System.Windows.Controls;

namespace LanvoTo.Client.Advanced
{
  public class RightsGroupCollectionViewModel : ViewModel
  {
    ObservableCollection<object> rightsGroups;
    Window window;

    public RightsGroupCollectionViewModel(ViewModel parent)
    {
      rightsGroups = new ObservableCollection<object>();

      EditRightsGroupCommand = new DelegateCommand<object>(OnEditRightsGroup);

      OnRefresh();
    }
    public System.Collections.ObjectModel.ObservableCollection<object> RightsGroups
    {
      get { return rightsGroups; }
    }
    private void OnRefresh()
    {
      // The list stays empty until the load finishes, and stays empty if the load returns null.
      rightsGroups.Clear();

      DoAsyncWork<RightsGroup[]>(
        delegate { return BocifModel.Current.GetRightsGroupService().GetRightsGroups(OrganizationIdentifier.Default, ViewPeriod.Always); },
        OnRightsGroupsLoaded);
    }
    private void OnRightsGroupsLoaded(RightsGroup[] groups)
    {
      if (groups != null)
      {
        foreach (var group in groups.OrderBy(g => g.Name))
          rightsGroups.Add(new RightsGroupViewModel(this, group));

        rightsGroups.Add(new Controls.Separator());
        rightsGroups.Add(new NewRightsGroupViewModel(this));
      }
    }
    private void OnEditRightsGroup(object groupObject)
    {
      RightsGroupViewModel rightsGroup;

      // Any other item, such as the new-group placeholder, starts a blank group that has no Id.
      if (groupObject is RightsGroupViewModel)
        rightsGroup = (RightsGroupViewModel)groupObject;
      else
        rightsGroup = new RightsGroupViewModel(this, new RightsGroup { Name = "Ny Roll" });

      window = ViewService.GetService<IDialogService>().CreateDialog(rightsGroup, Localization.GetString("Text-RightsGroups"));

      // CloseWindow sets DialogResult to true and already refreshes, so this refresh only runs for
      // a dialog closed some other way, avoiding a second load.
      if (window.ShowDialog() != true)
        OnRefresh();
    }
    public void OnRightsGroupSaved()
    {
      CloseWindow();
    }
    public void OnRightsGroupDeleted()
    {
      CloseWindow();
    }
    public void OnCancelCommand()
    {
      CloseWindow();
    }
    private void CloseWindow()
    {
      if (window != null)
      {
        window.DialogResult = true;
        window.Close();

        window = null;
      }

      OnRefresh();
    }

    public System.Windows.Input.ICommand EditRightsGroupCommand { get; private set; }
  }
}
