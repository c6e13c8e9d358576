/*
 * Declares the direction and unit choices used by the editor, with the unit values fixed at zero
 * to three.
 */
using System.Windows;
using System.Windows.Forms;
using PRITANEX.Shared.DateSet;
using PRITANEX.Collections;

namespace DateSetEditorTest {
    public enum CalendarDirection
    {
        FromStart, FromEnd
    }

    public enum CalendarUnit
    {
        Day = 0,
        Weekday = 1,
        Month = 2,
        Year = 3
    }
};
