/*
 * Placeholder list entry with a fixed display name that stands for creating a new rights group.
 */
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
  public class NewRightsGroupViewModel : ViewModel
  {
    public NewRightsGroupViewModel(ViewModel parent) : base(parent)
    {
    }
    public string Name
    {
      get { return "Ny Roll"; }
    }
  }
}
