/*
 * Turns terminal function registrations (TermFuncReg) into resource-side objects.
 * CreateRegistration builds a Registration stamped with the registration time cut down to the
 * minute. The other two methods look up the employee through CC3Service.EmployeeService, using
 * funcreg.empId as a social security number identifier. They go on only when exactly one employee
 * with exactly one employment comes back, and otherwise throw NotImplementedException. One returns
 * a membership with a single schedule substitution over a range chosen by the reason's DatePrompt;
 * the other returns an employment with one absence interval built from c7From and c7To.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using LanvoTo.Component.CC3.FrameTypes;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Transformations;
using PRITANEX.Shared.Converters;


namespace LanvoTo.Component.CC3
{
    public class ResourceHelper
    {
        /// <summary>
        /// description becomes the source name, and the source type is always Terminal.
        /// </summary>
        public static Registration CreateRegistration(TermFuncReg funcreg, Identifier[] termfuncId, String description)
        {
            var c = new NullableDateTimeConverter();
            // Removes the seconds part: a time of 125 gives 120.
            var t = funcreg.time - (funcreg.time % 60);

            var ret = new Registration()
                { 
                    Reason = new RegistrationReason() { Id = termfuncId},
                    TimeSpecified = true,
                    Time = (DateTime) c.ConvertFromEntity((int)t),
                    Source = new RegistrationSource()
                    {
                        Type = RegistrationSourceType.Terminal,
                        Name = description,
                    },
                    Employee = new Employee()
                    {
                        Id = new []{ new Identifier() { Value = funcreg.empId.ToString()} }
                    }
                };
            return ret;
        }

        public static ResourceMembership CreateResourceMembershipUpdateScheduleSubstitue(RegistrationReason registrationReason, TermFuncReg funcreg)
        {
            var c = new NullableDateTimeConverter();


            // empId is sent as a SocialSecurityNumber identifier.
            var eum = new EmployeeIdentifier()
                    {
                        Item = new Identifier() { Value = funcreg.empId.ToString() },
                        ItemElementName = EmployeeIdentifierType.SocialSecurityNumber                        
                    };

            // The lookup uses the default organization and the current view period.
            var empl = CC3Service.EmployeeService.GetEmployeesWithGroups(OrganizationIdentifier.Default, new[] { eum }, ViewPeriod.Now);

            // Any other result, such as no match, two employees or two employments, falls through
            // to the throw at the end.
            if (empl.Length == 1 && empl[0].Employments != null && empl[0].Employments.Count() == 1)
            {
                var employment = empl[0].Employments[0];
                var eType = employment.Contract.Type;
                var eReg = employment.Contract.RegistrationReasons;
                if (registrationReason != null && registrationReason.PlanningSchedule != null && registrationReason.PlanningSchedule.Id != null)
                {
                    var psr = registrationReason.PlanningSchedule;
                }

                DateTime substitutionStart;
                DateTime substitutionEnd;

                // registrationReason is dereferenced here, so it must not be null at this point.
                switch (registrationReason.DatePrompt)
                {
                    case RegistrationDatePrompt.Date:
                        // Date covers the whole day of funcreg.time: 10:15 on a day gives start at
                        // that midnight and end at the next midnight.
                        var x = (DateTime)c.ConvertFromEntity((int)funcreg.time);
                        substitutionStart = x.Date;
                        substitutionEnd = x.Date.AddDays(1);
                        break;

                    case RegistrationDatePrompt.From:
                        // From spans one day from the c7From value, which is not cut to its date.
                        var fromDate = (DateTime)c.ConvertFromEntity((int)funcreg.c7From);
                        substitutionStart = fromDate;
                        substitutionEnd = fromDate.AddDays(1);
                        break;

                    case RegistrationDatePrompt.FromTo:
                        // FromTo ends one day after c7To, so a c7To of Wednesday midnight gives an
                        // end of Thursday midnight.
                        var from = (DateTime)c.ConvertFromEntity((int)funcreg.c7From);
                        var to = (DateTime)c.ConvertFromEntity((int)funcreg.c7To);
                        substitutionStart = from;
                        substitutionEnd = to.AddDays(1);
                        break;

                    default:
                        // Any other DatePrompt value throws.
                        throw new NotImplementedException();
                }

                // The substitution is also written onto the fetched employment's first resource
                // membership, which therefore must exist; the returned object is a separate new
                // ResourceMembership.
                employment.ResourceMemberships[0].PlannedSchedule = new ResourcePlannedSchedule()
                {
                    Substitutions = new[]
                    {
                        new ScheduleSubstitution()
                        {
                            Attendance = registrationReason.SubstitutionSchedule,
                            Start = substitutionStart,
                            StartSpecified = true,
                            End = substitutionEnd,
                            EndSpecified = true,
                            Reason = ScheduleSubstitutionReason.Displacement,
                            ReasonSpecified = false
                        }    
                    }
                };

                // The returned membership holds only its own id, the employment id and the new
                // schedule.
                var rm = new ResourceMembership()
                    {
                        Id = employment.ResourceMemberships[0].Id,
                        Employment = new Employment() { Id = employment.Id },
                        PlannedSchedule = new ResourcePlannedSchedule()
                        {
                            Substitutions = new[]
                            {
                                new ScheduleSubstitution()
                                {
                                    Attendance = registrationReason.SubstitutionSchedule,
                                    Start = substitutionStart,
                                    StartSpecified = true,
                                    End = substitutionEnd,
                                    EndSpecified = true,
                                    Reason = ScheduleSubstitutionReason.Displacement,
                                    ReasonSpecified = false
                                }
                            }
                        }
                    };

                return rm;
            }

            // Reached when the lookup does not return exactly one employee with one employment.
            throw new NotImplementedException();
        }



        public static Employment CreateEmploymentUpdate(RegistrationReason registrationReason, TermFuncReg funcreg)
        {
            var c = new NullableDateTimeConverter();

            var eum = new EmployeeIdentifier()
                {
                    Item = new Identifier() { Value = funcreg.empId.ToString() },
                    ItemElementName = EmployeeIdentifierType.SocialSecurityNumber
                };

            var empl = CC3Service.EmployeeService.GetEmployeesWithGroups(OrganizationIdentifier.Default, new[] { eum }, ViewPeriod.Now);

            if (empl.Length == 1 && empl[0].Employments != null && empl[0].Employments.Count() == 1)
            {
                var employment = empl[0].Employments[0];
                var eType = employment.Contract.Type;
                var eReg = employment.Contract.RegistrationReasons;
                // Stays null unless the reason has a PlanningSchedule with an Id; the interval's
                // Item then carries it.
                ScheduleIntervalType plannedScheduleIntervalType = null;
                if (registrationReason != null && registrationReason.PlanningSchedule != null && registrationReason.PlanningSchedule.Id != null)
                {
                    plannedScheduleIntervalType = registrationReason.PlanningSchedule;
                }

                var ret = new Employment()
                {
                    Id = new[] { employment.Id.ToInternalIdentifier() },
                    PlannedSchedule = new EmploymentPlannedSchedule()
                    {
                        Absence = new ScheduleCollection()
                        {
                            Item = new HourlySchedule()
                                     {
                                         Intervals = new[]
                                                           {
                                                               new HourlyScheduleInterval()
                                                                   {
                                                                       // Start comes from c7From. A c7To of 0 makes End
                                                                       // open, at DateTime.MaxValue; otherwise End is one
                                                                       // day after the converted c7To.
                                                                       Start =
                                                                           (DateTime)
                                                                           c.ConvertFromEntity(
                                                                               (int)funcreg.c7From),
                                                                       End = 
                                                                           funcreg.c7To == 0
                                                                           ?
                                                                           DateTime.MaxValue
                                                                           :
                                                                           ((DateTime)c.ConvertFromEntity((int)funcreg.c7To)).AddDays(1),
                                                                       Item =
                                                                           plannedScheduleIntervalType,
                                                                       Length = String.Empty
                                                                   }
                                                           }
                                     }
                        }
                    }
                };
                return ret;
            }

            // Same fallback as above when the lookup does not give exactly one employee with one
            // employment.
            throw new NotImplementedException();
        }
    }
}
