/*
 * Holds one imported time entry: date, employee number, account name and time span.
 */
using System;

namespace LanvoTo.Import.TextFile
{
    public class ImportTimeTransaction
    {
        /// <summary>
        /// Only Date has a public setter; the other values are fixed by the constructor.
        /// </summary>
        public DateTime Date { get; set; }
        public string EmployeeNumber { get; private set; }
        public string AccountName { get; private set; }
        public TimeSpan Time { get; private set; }

        public ImportTimeTransaction(DateTime date, string empId, string accountName, TimeSpan time)
        {
            Date = date;
            EmployeeNumber = empId;
            AccountName = accountName;
            Time = time;
        }
    }
}
