/*
 * Builds a selectable group of registration reasons from a group object, keeping only reasons
 * whose usage fits the kind of registration and sorting them by position, each wrapped in a
 * RegistrationReasonViewModel that shares one command. One constructor always uses the work-time
 * filter; the other picks work-time or attendance-time reasons from a source type. Setting the
 * selection raises a property-changed event, and a static iterator yields two sample groups for
 * design-time display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRITANEX.Collections;
using M3.Presentation.ViewModel;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class RegistrationReasonGroupViewModel : ViewModel
    {
        private String text;
        /// <summary>
        /// Fixed at construction and holding only the reasons that passed the usage filter, already
        /// in ascending Position order.
        /// </summary>
        private List<RegistrationReasonViewModel> reasons;
        private Boolean isSelected;

        public RegistrationReasonGroupViewModel(RegistrationReasonGroup group, ICommand registerCommand)
        {
            text = group.Text;
            // A reason passes if its usage is WorkTime or Both; survivors are sorted by Position
            // and each is wrapped with the same register command.
            reasons = (from r in @group.Reason.EmptyIfNull()
                       where r.Usage == RegistrationUsage.WorkTime ||
                             r.Usage == RegistrationUsage.Both
                       orderby r.Position
                       select new RegistrationReasonViewModel(r, registerCommand)).ToList();
        }

        public RegistrationReasonGroupViewModel(RegistrationReasonGroup group,
            ICommand registerCommand, RegistrationSourceType source)
        {
            text = group.Text;

            // RegularInfo, Event and Location get the same work-time filter as the two-argument
            // constructor; Present and any other value fall to the attendance-time filter. For
            // example, a reason with usage AttendanceTime is kept for Present but dropped for
            // Event, while one with usage Both is kept for either.
            switch (source)
            {
                case RegistrationSourceType.RegularInfo:
                case RegistrationSourceType.Event:
                case RegistrationSourceType.Location:

                    reasons = (from r in @group.Reason.EmptyIfNull()
                               where r.Usage == RegistrationUsage.WorkTime ||
                                     r.Usage == RegistrationUsage.Both
                               orderby r.Position
                               select new RegistrationReasonViewModel(r, registerCommand)).ToList();
                    break;

                case RegistrationSourceType.Present:
                default:

                    reasons = (from r in @group.Reason.EmptyIfNull()
                               where r.Usage == RegistrationUsage.AttendanceTime ||
                                     r.Usage == RegistrationUsage.Both
                               orderby r.Position
                               select new RegistrationReasonViewModel(r, registerCommand)).ToList();
                    break;
            }

        }

        public String Text { get { return text; } }
        /// <summary>
        /// Hands out the stored list itself, typed as an enumerable, without copying it.
        /// </summary>
        public IEnumerable<RegistrationReasonViewModel> Reasons { get { return reasons; } }

        public Boolean IsSelected
        {
            get { return isSelected; }
            // The notification is raised on every set, even when the new value equals the old one.
            set { isSelected = value; RaisePropertyChangedEvent("IsSelected"); }
        }

        /// <summary>
        /// Yields two sample groups lazily, each built through the two-argument constructor with a
        /// null command. Every sample identifier leaves Source unset, which
        /// RegistrationReasonViewModel needs to pick an id, and no sample reason sets Usage, so
        /// which ones pass the work-time filter depends on the Usage type's default value.
        /// </summary>
        public static IEnumerable<RegistrationReasonGroupViewModel> GetDesignerData()
        {
            yield return new RegistrationReasonGroupViewModel(
                new RegistrationReasonGroup
                {
                    Name = "Frånvaro",
                    Reason = new[]
                    {
                        new RegistrationReason
                        {
                            Id = new[] { new Identifier { Value = "12" } },
                            Text = "Sjuk"
                        },
                        new RegistrationReason
                        {
                            Id = new[] { new Identifier { Value = "24" } },
                            Text = "Tjänsteärende"
                        },
                        new RegistrationReason
                        {
                            Id = new[] { new Identifier { Value = "44" } },
                            Text = "Kontaktdag"
                        },
                        new RegistrationReason
                        {
                            Id = new[] { new Identifier { Value = "92" } },
                            Text = "Kompledig"
                        }
                    }
                },
            null);

            yield return new RegistrationReasonGroupViewModel(
                new RegistrationReasonGroup
                {
                    Name = "Övertid",
                    Reason = new[]
                    {
                        new RegistrationReason
                        {
                            Id = new[] { new Identifier { Value = "33" } },
                            Text = "Övertid mot pengar"
                        },
                        new RegistrationReason
                        {
                            Id = new[] { new Identifier { Value = "123" } },
                            Text = "Övertid mot komp"
                        },
                        new RegistrationReason
                        {
                            Id = new[] { new Identifier { Value = "55" } },
                            Text = "Övertid mot flex"
                        },
                        new RegistrationReason
                        {
                            Id = new[] { new Identifier { Value = "234" } },
                            Text = "Övertid mot semester"
                        }
                    }
                },
            null);


        }
    }
}
