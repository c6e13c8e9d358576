using System;
using PRITANEX.Shared.Crypto;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Xml.Serialization;
using System.Text;

namespace PRITANEX.Shared.Items
{
    /// <summary>
    /// hanterar en krypterings egenskaper själv!!
    /// </summary>
    [Serializable]
    public class TSPassword : TSValueData<string>
    {
        /// <summary>
        /// Mask text. The RSAParameters constructor stores it as both the current and the original
        /// value.
        /// </summary>
        private const string PasswordOnDisplay = "********";
        private RSAParameters rsaParametersPublic;
        private ByteArray passwordEncrypted;
               
        public TSPassword()
        { }


        /// <summary>
        /// Copies the flags, the key and both values from r, then calls Reset. Reset sets
        /// currentValNull to true and clears passwordEncrypted, so the copy starts with no entered
        /// password.
        /// </summary>
        public TSPassword(TSPassword r)
        {
            this.originalValueStatus = r.originalValueStatus;
            this.currentValNull = r.currentValNull;
            this.readOnly = r.readOnly;
            this.hidden = r.hidden;
            this.rsaParametersPublic = r.rsaParametersPublic;
            this.val = r.val;
            this.currentVal = r.currentVal;
            Reset();
        }


        public TSPassword(RSAParameters rsaParametersPublic)
            : base(object.ReferenceEquals(rsaParametersPublic, null), false, false)
        {
            this.rsaParametersPublic = rsaParametersPublic;

            this.currentVal = this.val = PasswordOnDisplay;

            // Setting currentValNull here makes IsValueChanged report false until CurrentVal is
            // assigned.
            currentValNull = true;
        }


        /// <summary>
        /// Change is decided by whether a password has been entered, not by comparing text, since
        /// the setter keeps no plain text.
        /// </summary>
        protected override bool IsValueChanged
        {
            get { return !currentValNull; }
        }


        [XmlIgnore]
        public override String CurrentVal
        {
            get 
            {
               return currentVal;
            }
            // Encodes value as UTF-16 bytes and keeps only their RSA ciphertext. currentVal still
            // holds the mask, so the getter returns the mask, never the entered text.
            set
            {
                currentValNull = false; 

                UnicodeEncoding byteConverter = new UnicodeEncoding();
                byte[] passwdAsBytes = byteConverter.GetBytes(value);

                passwordEncrypted = new ByteArray(CryptoHelper.RSAEncrypt(passwdAsBytes, rsaParametersPublic));
            }
        }


        /// <summary>
        /// Looks only at passwordEncrypted, using ==, whatever currentVal asks for. An r that is
        /// not a TSPassword gives false.
        /// </summary>
        public override bool Compare(TSValue r, bool currentVal)
        {
            TSPassword rTypeSafe = r as TSPassword;

            if (rTypeSafe == null)
            {
                return false;
            }

            return this.passwordEncrypted == rTypeSafe.passwordEncrypted;
        }


        /// <summary>
        /// Unlike the base Reset, no original is restored. The object simply goes back to the state
        /// where nothing has been entered.
        /// </summary>
        public override void Reset()
        {
            currentValNull = true;
            passwordEncrypted = null;
        }


        /// <summary>
        /// Read-only. Only the CurrentVal setter sets it, and Reset clears it.
        /// </summary>
        public ByteArray PasswordEncrypted
        {
            get { return passwordEncrypted; }
        }
    }
}
