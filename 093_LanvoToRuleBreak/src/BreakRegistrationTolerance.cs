/*
 * Holds two public TimeSpan values with no logic or checks.
 */
using System;
using LanvoTo.Rule.Base;
using LanvoTo.Contracts;
using LanvoTo.Bocif;

namespace LanvoTo.Rule.Break
{
    public class BreakRegistrationTolerance
    {
        /// <summary>
        /// Both fields start as TimeSpan.Zero until a caller assigns them.
        /// </summary>
        public TimeSpan t0, t1;
    }
}
