/*
 * Pairs one rights attribute with editable granted and denied flags; the flags are stored
 * independently, and RightsGroupViewModel decides which one starts set.
 */
using System;
using PRITANEX.Localization;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
  public class RightsGroupRightViewModel
  {
    bool granted, denied;
    RightsAttributeViewModel attribute;

    public RightsGroupRightViewModel(RightsAttributeViewModel attribute, bool granted, bool denied)
    {
      this.granted = granted;
      this.denied = denied;
      this.attribute = attribute;
    }
    public RightsAttributeViewModel Attribute
    {
      get { return attribute; }
    }
    public bool Granted
    {
      get { return granted; }
      set { granted = value; }
    }
    public bool Denied
    {
      get { return denied; }
      set { denied = value; }
    }
  }
}
