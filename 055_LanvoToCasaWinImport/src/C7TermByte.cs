/*
 * Reads C7TERMBYTE rows of types 99, 98 and 00 and feeds them into the
 * C7RegistrationReasonGroupCollection passed in by the caller. Add treats each row as a group
 * definition, a reason label or an account mapping, and hands it to AddGroup or SetGroupName,
 * AddGroupReason or AddAccount. Rows are ordered by group and then by type descending, so within a
 * group the 99 rows come first, then 98, then 00. Reasons need their group to exist, and accounts
 * need their position to exist.
 */
using System;
using System.Linq;

namespace LanvoTo.CasaWin.Import
{
    /// <summary>
    /// C7TERMBYTE = C7TYP 98,99,00 - "02"
    /// </summary>
    public class C7TermByte : C7Base
    {
        private C7RegistrationReasonGroupCollection groupCollection;

        public C7TermByte(Zalnebex.LanvoTo.Component.IMaster master, string connectionString, C7RegistrationReasonGroupCollection groupCollection)
            : base(master, connectionString)
        {
            this.groupCollection = groupCollection;
            this.CommandText = "select * from C7TERMBYTE where C7TYP = '99' or C7TYP = '98' or C7TYP = '00' order by C7GRP, C7TYP desc, C7POS";
            this.DateSetName = "C7TermByte";
        }

        public C7RegistrationReasonGroupCollection RegistrationReasonGroupCollection
        {
            get
            {
                return groupCollection;
            }
        }

        public C7RegistrationReasonGroup GetRegistrationReasonGroup(string name)
        {
            return groupCollection.GetRegistrationReasonGroup(name);
        }

        public C7RegistrationReasonGroup GetRegistrationReasonGroup(CodeType codeType)
        {
            return groupCollection.GetRegistrationReasonGroup(codeType);
        }

        public override void Add(System.Data.DataRow row)
        {
            C7TermByteRow r = new C7TermByteRow(row);

            if (r.IsGroup)
            {
                if (!groupCollection.ContainsGroup(r.CodeType))
                {
                    // A group seen again only gets its name and text updated; its position and
                    // group name stay as set by the first row. r.Pos must parse as an integer, or
                    // int.Parse throws.
                    groupCollection.AddGroup(r.CodeType, r.Text, r.Text, int.Parse(r.Pos), true, r.Grp);
                }
                else
                {
                    groupCollection.SetGroupName(r.CodeType, r.Text, r.Text);
                }
            }
            else if (r.IsLabel)
            {
                // The position string becomes the reason code as well as, parsed, its position.
                groupCollection.AddGroupReason(r.CodeType, r.Pos, int.Parse(r.Pos), true, "<Description>", r.Text);
            }
            else if (r.IsAccountMap)
            {
                groupCollection.AddAccount(r.Byte, r.Ftg, r.Avtal, r.Grp, int.Parse(r.Pos));
            }
        }
    }
}
