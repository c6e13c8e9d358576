namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Holds the f-secure signature that wasn't correct.
    /// </summary>
    public class F_Secure_Signature_Mismatch
    {
        private string theSignature;
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="signature"></param>
        public F_Secure_Signature_Mismatch(string signature)
        {
            theSignature = signature;
        }
        /// <summary>
        /// Returns the signature
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the signature exactly as passed to the constructor, so this is null when
            // null was passed.
            return theSignature;
        }
    }
}
