/*
 * Defines the two choices for whether a schedule interval must exist or must not exist.
 */
using PRITANEX.Shared.Items;
using Rule = LanvoTo.Rule.Base;
using LanvoTo.Contracts;
using Item = LanvoTo.Items.Rubberband;


namespace LanvoTo.Rule.Automatic.Attest
{
  public enum IntervalAttestRule
  {
    HasToExist = 0,
    MustNotExist = 1
  }
}
