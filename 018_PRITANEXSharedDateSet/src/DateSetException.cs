/*
 * Raised for invalid DateSet input, such as an ISO weekday number outside 1-7.
 */
using System;

namespace PRITANEX.Shared.DateSet
{
    public class DateSetException : ApplicationException {
        public DateSetException(string msg)
            : base(msg) {
        }
    }
}
