/*
 * Carries a selected project id between view models through ViewState. Equality and the hash code
 * depend only on ProjectId, so two messages with null ids are equal.
 */
using System;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
    public class SelectedProjectChangedMessage
    {
        public Nullable<int> ProjectId { get; set; }

        public override bool Equals(object obj)
        {
            return obj is SelectedProjectChangedMessage && object.Equals(this.ProjectId, (obj as SelectedProjectChangedMessage).ProjectId);
        }

        public override int GetHashCode()
        {
            return this.ProjectId.GetHashCode();
        }
    }
}
