/*
 * Carries a selected ledger id; equality compares only Id, so separate messages with equal ids, or
 * both null, are equal.
 */
namespace LanvoTo.Client.Advanced
{
    using System;

    public class SelectedPersonnelLedgerChangedMessage
    {
        public int? Id
        {
            get;
            set;
        }

        public override bool Equals(object obj)
        {
            SelectedPersonnelLedgerChangedMessage message = obj as SelectedPersonnelLedgerChangedMessage;
            if (message == null)
            {
                return false;
            }

            return object.Equals(this.Id, message.Id);
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
