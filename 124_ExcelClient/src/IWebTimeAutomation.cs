using System;
using System.Runtime.InteropServices;

namespace ExcelClient
{
    /// <summary>
    /// What scripts call on the add-in.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IWebTimeAutomation
    {
        void SetCredentials(String baseUri, String username, String password);
        void ShowEmployeeList(String organizationalUnit, Boolean includeDescendants, DateTime? from, DateTime? to);
        void ShowAccountBalanceList(String organizationalUnit, Boolean includeDescendants, Boolean summarizeTime, DateTime? from, DateTime? to);
        void ShowCostCentreAccountBalanceList(String organizationalUnit, Boolean includeDescendants, Boolean summarizeTime, DateTime? from, DateTime? to);
        void ShowProjectAccountBalanceList(String organizationalUnit, Boolean includeDescendants, Boolean summarizeTime, DateTime? from, DateTime? to);
        void ShowRawTable(String header, String[] columnHeaders, String[] rowHeaders, Object[,] data);
    }

    /// <summary>
    /// A list shown in the sheet.
    /// </summary>
    public interface IWebTimeExcelList
    {
        /// <summary>Writes the sheet's changes back to the server.</summary>
        void Save();
    }

    /// <summary>
    /// Excel's major version numbers.
    /// </summary>
    public enum OfficeVersion
    {
    }
}
