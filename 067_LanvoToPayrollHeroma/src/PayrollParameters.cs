/*
 * Plain data holder grouping a payroll system's identifiers, name, type, account codes and base
 * options, with no behaviour.
 */
using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Payroll.Base;

namespace LanvoTo.Payroll.Heroma
{
  public class PayrollParameters
  {
    public Identifier[] Id;
    public string Name;
    public string Type;
    public PayrollAccountCode[] AccountCodes;
    public PayrollBaseOptions Options;		//BaseOptions
  }
}
