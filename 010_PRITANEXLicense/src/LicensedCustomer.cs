/*
 * Holds who a license is issued to: customer name and id, site name, id and license id, contract
 * id and up to four address lines, all as free text. It is a serializable data holder with a
 * public parameterless constructor and plain get/set properties, so every field stays null until
 * set.
 */
using System;

namespace PRITANEX.License
{
    /// <summary>
    ///     Summary description for LicensedCustomer.
    /// </summary>
    [Serializable]
    public class LicensedCustomer
    {
        private String customerName;
        private String customerId;
        private String siteName;
        private String siteId;
        private String siteLicenseId;
        private String contractId;
        private String streetAddress1;
        private String streetAddress2;
        private String streetAddress3;
        private String streetAddress4;

        public LicensedCustomer()
        {
        }

        public String CustomerName
        {
            get { return customerName; }
            set { customerName = value; }
        }

        public String CustomerId
        {
            get { return customerId; }
            set { customerId = value; }
        }

        public String SiteName
        {
            get { return siteName; }
            set { siteName = value; }
        }

        public String SiteId
        {
            get { return siteId; }
            set { siteId = value; }
        }

        public String SiteLicenseId
        {
            get { return siteLicenseId; }
            set { siteLicenseId = value; }
        }

        public String ContractId
        {
            get { return contractId; }
            set { contractId = value; }
        }

        public String StreetAddress1
        {
            get { return streetAddress1; }
            set { streetAddress1 = value; }
        }

        public String StreetAddress2
        {
            get { return streetAddress2; }
            set { streetAddress2 = value; }
        }

        public String StreetAddress3
        {
            get { return streetAddress3; }
            set { streetAddress3 = value; }
        }

        public String StreetAddress4
        {
            get { return streetAddress4; }
            set { streetAddress4 = value; }
        }

        #region Overiding Object

        public override string ToString()
        {
            // Only customer and site names and ids appear; customer X with id 10 at site Y with id
            // 3 gives "Customer: X-10 Site: Y-3". Contract, site license id and address lines are
            // left out, and null fields print as empty text.
            return String.Format("Customer: {0}-{1} Site: {2}-{3}", CustomerName, CustomerId, SiteName, SiteId);
        }

        #endregion
    }
}
