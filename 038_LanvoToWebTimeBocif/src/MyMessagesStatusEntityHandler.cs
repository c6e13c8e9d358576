/*
 * Builds one read-only status record for the logged-in employee's own messages. GetQuery runs
 * first: it requires a logged-in employee who holds the personal-message read right, then gives
 * the nested query a message load limited to that employee as owner. GetResultsInternal turns that
 * load into a presence flag and an unread count for each of the Personal, Inquiry and Info
 * categories. It yields exactly one result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Read-only summary of the logged-in employee's own messages: which categories hold messages and how many are unread.
    /// </summary>
    public class MyMessagesStatusEntityHandler : EntityHandler<object, MyMessagesStatus, ResourceFilter>
    {
        /// <summary>
        /// Turns the owner-filtered messages set by GetQuery into the single status record.
        /// </summary>
        public class MyMessagesStatusEntityQuery : EntityQuery
        {
            /// <summary>
            /// Set by GetQuery before results are read, and enumerated once in GetResultsInternal.
            /// </summary>
            public IEnumerable<Entities.Message> Query { get; set; }

            protected override IEnumerable<KeyValuePair<object, MyMessagesStatus>> GetResultsInternal()
            {
                // The messages are materialised once, so the six category lookups below scan a
                // list instead of enumerating the load six times.
                var messages = Query.ToList();
                // has is true when at least one message has the category, whatever its status.
                // unread counts only the messages with status UnRead. For example, two Personal
                // messages with one UnRead give HasPersonalMessages true and a count of 1.
                Func<LanvoTo.Entities.MessageCategory, bool> has = c => messages.Any(m => m.Category == c);
                Func<LanvoTo.Entities.MessageCategory, int> unread = c => messages.Count(m => m.Category == c && m.Status == LanvoTo.Entities.MessageStatus.UnRead);

                var status = new MyMessagesStatus
                    {
                        HasPersonalMessages = has(LanvoTo.Entities.MessageCategory.Personal),
                        HasInquiryMessages = has(LanvoTo.Entities.MessageCategory.Inquiry),
                        HasInfoMessages = has(LanvoTo.Entities.MessageCategory.Info),
                        NumberOfUnReadPersonalMessages = unread(LanvoTo.Entities.MessageCategory.Personal),
                        NumberOfUnReadInquiryMessages = unread(LanvoTo.Entities.MessageCategory.Inquiry),
                        NumberOfUnReadInfoMessages = unread(LanvoTo.Entities.MessageCategory.Info),
                    };
                // The unread flags are set from the counts after the initializer, so a flag and
                // its count always agree. With no messages every count is 0 and every flag is
                // false.
                status.HasUnReadPersonalMessages = status.NumberOfUnReadPersonalMessages > 0;
                status.HasUnReadInquiryMessages = status.NumberOfUnReadInquiryMessages > 0;
                status.HasUnReadInfoMessages = status.NumberOfUnReadInfoMessages > 0;

                // There is always one result, even with no messages, and its key is null because
                // the status has no identity of its own.
                yield return QueryResult(null, status);
            }
        }

        public override EntityQuery GetQuery()
        {
            // Checked before .Value is read below, so a missing login gives
            // UnauthorizedAccessException rather than a failure on an empty nullable.
            if (Authorization.CurrentEmployeeId == null)
            {
                throw new UnauthorizedAccessException("Ingen inloggning hittad.");
            }

            // The rights check runs before any message is loaded.
            Authorization.AssertEmployeeRight(Authorization.CurrentEmployeeId.Value, RightsAttribute.ReadPersonalMessage);

            // Only messages whose OwnerEmployeeId is the current employee are loaded.
            return new MyMessagesStatusEntityQuery
                {
                    Query = QueryContext.Entities.Message.Load(o => o.OwnerEmployeeId == Authorization.CurrentEmployeeId.Value)
                };
        }
    }
}
