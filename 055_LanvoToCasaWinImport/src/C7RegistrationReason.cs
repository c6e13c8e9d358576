/*
 * Holds one registration reason read from the CasaWin tables and turns it into a Bocif
 * RegistrationReason. The owning C7RegistrationReasonGroup supplies the group name, and the
 * FromDate and ToDate flags decide which date prompt the exported reason asks for.
 */
using System;
using LanvoTo.WebTime.Bocif;
using LanvoTo.CasaWin.Import;

namespace LanvoTo.CasaWin.Import
{
    public class C7RegistrationReason
    {
        public string Code
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        public int Position
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public C7RegistrationReasonGroup Group
        {
            get;
            set;
        }

        public RegistrationUsage RegistrationUsage
        {
            get;
            set;
        }

        public bool FromDate
        {
            get;
            set;
        }

        public bool ToDate
        {
            get;
            set;
        }

        public C7RegistrationReason()
        {
            // New reasons default to TerminalAndManual usage unless it is set afterwards.
            RegistrationUsage = RegistrationUsage.TerminalAndManual;
        }

        /// <summary>
        /// RegistrationReasons within a Group can be mapped to a ContractReasonGroup
        /// </summary>
        public RegistrationReason GetRegistrationReason()
        {
            // Travel Code must not be Group.Name, strange errors...
            RegistrationReason rr =
                new RegistrationReason
                    (null
                     , Code
                     , Group.Name
                     , 0
                     , false
                     , string.IsNullOrEmpty(Text)?"<missing>" : Text  // could be Group.Name
                     , null
                     , DatePrompt
                     , true
                     , RegistrationUsage
                     , false
                     , null
                     , null
                );

            // Group must be set before this is called, since Group.Name is read. An empty or null
            // Text is exported as <missing>, and an unsupported date flag combination throws from
            // DatePrompt while rr is built.
            return rr;
        }

        /// <summary>
        /// Maps the two flags: both set gives Range, only FromDate gives From, and neither gives
        /// None.
        /// </summary>
        private RegistrationDatePrompt DatePrompt
        {
            get
            {
                if (FromDate && ToDate)
                {
                    return RegistrationDatePrompt.Range;
                }
                else if (FromDate)
                {
                    return RegistrationDatePrompt.From;
                }
                else if (ToDate)
                {
                    // ToDate without FromDate has no matching prompt, so building the Bocif reason
                    // fails with NotSupportedException.
                    throw new NotSupportedException();
                }

                return RegistrationDatePrompt.None;
            }
        }

        public override string ToString()
        {
            // A reason added from a label row by C7TermByte gives, for example, "5 - 5 - Sick -
            // <Description>", because its code and position both come from the row position.
            return String.Format("{0} - {1} - {2} - {3}", Code, Position, Text, Description);
        }
    }
}
