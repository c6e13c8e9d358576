/*
 * Loads account rows and registers each one as a registration reason in a shared
 * C7RegistrationReasonGroupCollection, with one group per code type. Add creates the group on
 * first use. It reuses an existing reason with the same account name or else creates one with the
 * group's next code and position, then records the account with its company, contract, group and
 * position. Rows arrive ordered by C7TYP, so all accounts of one code type are handled together.
 */
using System.Linq;
using System.Data;
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import
{
    public class C7Konto : C7Base
    {
        private C7RegistrationReasonGroupCollection groupCollection;
        
        public C7Konto(IMaster master, string connectionString, 
		 C7RegistrationReasonGroupCollection groupCollection)
            : base(master, connectionString)
        {
            this.CommandText = "select * from c7konto order by C7TYP, C7F16 ";
            this.DateSetName      = "C7KONTO";
            this.groupCollection = groupCollection;
        }

        public override void Add(DataRow row)
        {
            C7KontoRow konto = new C7KontoRow(row);

            // Get reason group according to code type.
            C7RegistrationReasonGroup reasonGroup = null;
             
            if (!this.groupCollection.ContainsGroup(konto.CodeType)) {
                this.groupCollection.AddGroup(konto.CodeType, this.groupCollection.GroupName(konto.CodeType), this.groupCollection.GroupText(konto.CodeType), 0, false, this.groupCollection.GrpType(konto.CodeType));
            }
            
            reasonGroup = this.groupCollection.GetRegistrationReasonGroup(konto.CodeType);
            
            // Find if registration reason of that account name exists 
            C7RegistrationReason rreason = reasonGroup.ReasonFromAccount(konto.C7KONTO);
            if (rreason == null)
            {
                // New reasons take the next code as two digits, e.g. 3 becomes "03", and are
                // usable from terminal and manual entry; an existing reason keeps its code and
                // position, and only its description and text are refreshed.
                rreason = new C7RegistrationReason()
                {
                    Code = reasonGroup.NextReasonCode.ToString("00"), 
                    Position = reasonGroup.NextReasonPosition,                 
                    Description = konto.C7NAMN, 
                    Text = konto.C7KONTO,
                    Group = reasonGroup,
                    RegistrationUsage = RegistrationUsage.TerminalAndManual
                };
                reasonGroup.Add(rreason); 
            }
            else
            {
                rreason.Description = konto.C7NAMN;
                rreason.Text = konto.C7KONTO;
            }
            string rgroup = reasonGroup.C7Group;
            int rpos = rreason.Position;
            this.groupCollection.AddAccount(konto.C7KONTO, konto.C7FTG, konto.C7AVTAL, rgroup, rpos);
      
        }


    }
}
