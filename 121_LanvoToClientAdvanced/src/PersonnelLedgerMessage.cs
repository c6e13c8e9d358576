/*
 * Two message types each keep the text given to their constructor in a private property. They
 * differ only by type, naming a ledger registration update and a ledger update.
 */
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced
{
  public class PersonnelLedgerRegistrationUpdatedMessage
  {
    public PersonnelLedgerRegistrationUpdatedMessage(string message)
    {
      this.Message = message;
    }

    private string Message { get; set; }    
  }

  public class PersonnelLedgerUpdatedMessage
  {
    public PersonnelLedgerUpdatedMessage(string message)
    {
      this.Message = message;
    }

    private string Message { get; set; }    
  }
}
