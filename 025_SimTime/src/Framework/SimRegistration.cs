/*
 * Pairs a registration time with an array of employee identifiers.
 */
using System;
using LanvoTo.WebTime.Bocif;

namespace SimTime.Framework
{
    public class SimRegistration
    {
        public DateTime RegistrationTime { get; set; }
        public Identifier[] EmployeeId { get; set; }
    }
}
