/*
 * Edits one rights group: the constructor expands the group's granted and denied lists into one
 * row per known attribute, and GetRightsGroup folds the rows back into a RightsGroup. Save and
 * delete call the service in the background and then tell the parent list, which closes the
 * dialog. Save can run only while the name is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
  public class RightsGroupViewModel : ViewModel
  {
    Identifier id;
    string name;
    List<RightsGroupRightViewModel> rights;

    public RightsGroupViewModel(ViewModel parent, RightsGroup rightsGroup) : base(parent)
    {
      // A group without an Id, such as the blank one made for the placeholder, keeps id null, and
      // GetRightsGroup then sends a null Id array.
      id = rightsGroup.Id != null ? rightsGroup.Id.ToInternalIdentifier() : null;
      name = rightsGroup.Name;

      var rightsIndex = new Dictionary<RightsAttribute, bool>();

      if (rightsGroup.Granted != null)
        foreach (RightsAttribute ra in rightsGroup.Granted)
          rightsIndex[ra] = false;

      // Denied is applied second, so an attribute listed in both lists ends up denied only.
      if (rightsGroup.Denied != null)
        foreach(RightsAttribute ra in rightsGroup.Denied)
          rightsIndex[ra] = true;

      // Example: an attribute only in Granted maps to false, giving Granted true and Denied false;
      // an attribute in neither list gives both false. Attributes that GetAttributes does not
      // return are dropped.
      rights = RightsAttributeViewModel.GetAttributes().Select(a => new RightsGroupRightViewModel(a, rightsIndex.ContainsKey(a.Attribute) && rightsIndex[a.Attribute] == false, rightsIndex.ContainsKey(a.Attribute) && rightsIndex[a.Attribute] == true)).OrderBy(a => a.Attribute.Name).ToList();
      
      // Commands

      SaveCommand   = new DelegateCommand(OnSave, () => !string.IsNullOrEmpty(name));
      DeleteCommand = new DelegateCommand(OnDelete);
      CancelCommand = new DelegateCommand(OnCancel);
      CopyCommand   = new DelegateCommand(OnCopy);
    }
    // Methods
    private void OnSave()
    {
      var rightsGroup = GetRightsGroup();

      // The group is built before the background work starts. On completion the cast requires
      // ParentModel to be a RightsGroupCollectionViewModel.
      DoAsyncWork(delegate
      {
        BocifModel.Current.GetRightsGroupService().UpdateRightsGroup(OrganizationIdentifier.Default, rightsGroup, ViewPeriod.Always);
      }, delegate
      {
        ((RightsGroupCollectionViewModel)ParentModel).OnRightsGroupSaved();
      });
    }
    private void OnDelete()
    {
      if (ViewService.GetService<IMessageBoxService>().ShowOkCancel(this, Localization.GetString("Text-Message-RightsGroupWillBePermanentlyRemoved")) == System.Windows.MessageBoxResult.OK)
      {
        var rightsGroup = GetRightsGroup();

        DoAsyncWork(delegate
        {
          BocifModel.Current.GetRightsGroupService().DeleteRightsGroup(OrganizationIdentifier.Default, rightsGroup, ViewPeriod.Always);
        }, delegate
        {
          ((RightsGroupCollectionViewModel)ParentModel).OnRightsGroupDeleted();
        });
      }
    }
    private void OnCancel()
    {
      ((RightsGroupCollectionViewModel)ParentModel).OnCancelCommand();
    }
    private void OnCopy()
    {
      // Without an id, the next save sends a null Id; the Name setter raises the change event so
      // the view shows the new name.
      id = null;
      Name = "Kopia av " + name;
    }
    // Properties
    public string Name
    {
      get { return name; }
      set
      {
        name = value;
        RaisePropertyChangedEvent("Name");
      }
    }
    public List<RightsGroupRightViewModel> Rights
    {
      get { return rights; }
    }
    // Commands
    public System.Windows.Input.ICommand SaveCommand { get; private set; }
    public System.Windows.Input.ICommand DeleteCommand { get; private set; }
    public System.Windows.Input.ICommand CancelCommand { get; private set; }
    public System.Windows.Input.ICommand CopyCommand { get; private set; }
    // Helpers
    public RightsGroup GetRightsGroup()
    {
      return new RightsGroup
      {
        Id = id != null ? new Identifier[] { id } : null,
        Name = name,
        Granted = Rights.Where(r => r.Granted).Select(a => a.Attribute.Attribute).ToArray(),
        Denied = Rights.Where(r => r.Denied).Select(a => a.Attribute.Attribute).ToArray()
      };
    }
  }
}
