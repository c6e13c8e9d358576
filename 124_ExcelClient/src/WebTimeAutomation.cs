using System;
using System.Runtime.InteropServices;
using std = System.DateTime;
using xl = Microsoft.Office.Interop.Excel;
using msoxl = Microsoft.Office.Tools.Excel;
using LanvoTo.WebTime.ViewModels;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.Bocif.Client;

namespace ExcelClient
{
    /// <summary>
    /// Enables automated Excel reporting.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public partial class WebTimeAutomation : StandardOleMarshalObject, IWebTimeAutomation
    {
        #region constructor
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="addin"></param>
        public WebTimeAutomation(ThisAddIn addin)
        {
            // Every script call works through this add-in instance, so it must be the running
            // add-in rather than a fresh one.
            this.addin = addin;
        }
        #endregion

        #region IWebTimeAutomation implementation
        /// <summary>
        /// Sets the credentials of the Excel add-in, called from scripts.
        /// </summary>
        /// <param name="baseUri">The base address of the service.</param>
        /// <param name="username">The user name.</param>
        /// <param name="password">The password.</param>
        public void SetCredentials(String baseUri, String username, String password)
        {
            // Localization is initialized on every call, including calls that leave the existing
            // model in place.
            Localization.InitializeWithSwedish();
            // Credentials are applied only when no current model exists; once one is set, later
            // calls keep the first service address and login and ignore the new arguments.
            if (BocifModel.Current == null)
            {
                // A null or empty user name creates a model with only the address, leaving the
                // identification type at its default. Any non-empty name switches to external
                // identity with the given password. new Uri throws on a null or malformed baseUri,
                // and that exception reaches the calling script.
                if (String.IsNullOrEmpty(username))
                    addin.BocifModel = BocifModel.Create(new BocifModelSettings { Uri = new Uri(baseUri) });
                else
                    addin.BocifModel = BocifModel.Create(new BocifModelSettings
                    { IdentificationType = LanvoTo.WebTime.Bocif.Client.IdentificationType.ExternalIdentity, Username = username, Password = password, Uri = new Uri(baseUri) });    
            }
        }

        /// <summary>
        /// Gets an employee list, called from scripts.
        /// </summary>
        /// <param name="organizationalUnit">The organizational unit.</param>
        /// <param name="includeDescendants">Whether to include descendants or not.</param>
        /// <param name="from">Start date.</param>
        /// <param name="to">End date.</param>
        public void ShowEmployeeList(String organizationalUnit, Boolean includeDescendants, DateTime? from, DateTime? to)
        {
            try
            {
                // Replacing addin.List is the only effect of each Show method; the list type
                // decides what is displayed. If its constructor throws, the assignment never
                // happens and the previous list stays.
                addin.List = new WebTimeEmployeeList(organizationalUnit, includeDescendants, from, to);
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged with its original stack trace, so the script
                // receives the failure exactly as the list constructor raised it.
                throw;
            }
        }

        /// <summary>
        /// Gets an account balance list, called from scripts.
        /// </summary>
        /// <param name="organizationalUnit">The organizational unit.</param>
        /// <param name="includeDescendants">Whether to include descendants or not.</param>
        /// <param name="summarizeTime">Whether time should be summarized or not.</param>
        /// <param name="from">Start date.</param>
        /// <param name="to">End date.</param>
        public void ShowAccountBalanceList(String organizationalUnit, Boolean includeDescendants, Boolean summarizeTime, DateTime? from, DateTime? to)
        {
            try
            {
                // The same parameters serve the cost centre and project variants; only the list
                // type differs, and from and to may be null and are passed through as given.
                addin.List = new WebTimeResourceAccountList(organizationalUnit, includeDescendants, summarizeTime, from, to);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets cost centre balance account list, called from scripts.
        /// </summary>
        /// <param name="organizationalUnit">The organizational unit.</param>
        /// <param name="includeDescendants">Whether to include descendants or not.</param>
        /// <param name="summarizeTime">Whether time should be summarized or not.</param>
        /// <param name="from">Start date.</param>
        /// <param name="to">End date.</param>
        public void ShowCostCentreAccountBalanceList(String organizationalUnit, Boolean includeDescendants, Boolean summarizeTime, DateTime? from, DateTime? to)
        {
            try
            {
                addin.List = new CostCentreAccountList(organizationalUnit, includeDescendants, summarizeTime, from, to);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets an project balance account list, called from scripts.
        /// </summary>
        /// <param name="organizationalUnit">The organizational unit.</param>
        /// <param name="includeDescendants">Whether to include descendants or not.</param>
        /// <param name="summarizeTime">Whether time should be summarized or not.</param>
        /// <param name="from">Start date.</param>
        /// <param name="to">End date.</param>
        public void ShowProjectAccountBalanceList(String organizationalUnit, Boolean includeDescendants, Boolean summarizeTime, DateTime? from, DateTime? to)
        {
            try
            {
                addin.List = new WebTimeProjectAccountList(organizationalUnit, includeDescendants, summarizeTime, from, to);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Shows a raw table, called from scripts.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="columnHeaders">The column headers.</param>
        /// <param name="rowHeaders">The row headers.</param>
        /// <param name="data">The table data.</param>
        public void ShowRawTable(String header, String[] columnHeaders, String[] rowHeaders, Object[,] data)
        {
            try
            {
                // The header arrays and the two-dimensional data array are handed over as
                // supplied, without a check that their lengths match the dimensions of data.
                addin.List = new WebTimeRawList(header, columnHeaders, rowHeaders, data);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
