/*
 * Holds the free-text description edited as Header.Description.
 */
namespace LanvoTo.Rule.AccountToResultingInterval
{
  public class AccountToResultingIntervalHeader
  {
    public string Description;
  }
}
