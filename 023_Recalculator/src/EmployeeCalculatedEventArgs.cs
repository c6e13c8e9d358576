/*
 * Carries the just-recalculated employee to EmployeeCalculated subscribers.
 */
using System;

namespace Recalculator
{
    public class EmployeeCalculatedEventArgs:EventArgs
    {
        public RecalculatorEmployee Employee { get; set; }
    }
}
