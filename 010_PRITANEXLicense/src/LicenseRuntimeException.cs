/*
 * Exception types for license checks, all derived from LicenseRuntimeException, with the two
 * parameter errors grouped under LicenseParameterException. Each type builds its message from its
 * arguments and has a protected serialization constructor that passes on to its base, so the
 * message survives serialization. Catching LicenseRuntimeException catches all of them, and
 * catching LicenseParameterException catches both the parameter id and the parameter name
 * failures.
 */
using System;
using System.Runtime.Serialization;

namespace PRITANEX.License
{
    /// <summary>
    /// Base of the refusals thrown by the license runtime; serializable so they reach callers over Remoting.
    /// </summary>
    [Serializable]
    public class LicenseRuntimeException : Exception
    {
        public LicenseRuntimeException(string message) : base(message) { }
        /// <summary>
        /// Together with [Serializable], this constructor is used when an instance is deserialized.
        /// Each derived type repeats it because constructors are not inherited.
        /// </summary>
        protected LicenseRuntimeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LicenseFileNotValidException : LicenseRuntimeException
    {
        /// <summary>
        /// The status enum value is written into the message by its name.
        /// </summary>
        public LicenseFileNotValidException(LicenseVerifySignature.SignatureStatus status)
            : base(string.Format("License file not valid, signature status: {0}.", status)) { }
        protected LicenseFileNotValidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LicenseModeException : LicenseRuntimeException
    {
        public LicenseModeException(string message) : base(message) { }
        protected LicenseModeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// A null name means the license period of the whole file.
    /// </summary>
    [Serializable]
    public class LicenseDateRangeException : LicenseRuntimeException
    {
        /// <summary>
        /// With licenseId 7 and name "Reports", the message reads "License object 'Reports' (id: 7)
        /// is not valid now.". When name is null, licenseId does not appear in the message.
        /// </summary>
        public LicenseDateRangeException(int licenseId, string name)
            : base(name == null ? "The license period is not valid now."
                : string.Format("License object '{0}' (id: {1}) is not valid now.", name, licenseId)) { }
        protected LicenseDateRangeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LicenseNotPresentException : LicenseRuntimeException
    {
        /// <summary>
        /// Unlike the date range case, a null name gets no special message here and shows as empty
        /// quotes.
        /// </summary>
        public LicenseNotPresentException(int licenseId, string name)
            : base(string.Format("No valid license for license object '{0}' (id: {1}).", name, licenseId)) { }
        protected LicenseNotPresentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LicenseObjectNameException : LicenseRuntimeException
    {
        public LicenseObjectNameException(string name)
            : base(string.Format("License object '{0}' not found in license.", name)) { }
        protected LicenseObjectNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LicenseParameterException : LicenseRuntimeException
    {
        public LicenseParameterException(string message) : base(message) { }
        protected LicenseParameterException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LicenseParameterIdException : LicenseParameterException
    {
        /// <summary>
        /// Only the id appears in the message, for example "License parameter id 12 not found.".
        /// </summary>
        public LicenseParameterIdException(int parameterId)
            : base(string.Format("License parameter id {0} not found.", parameterId)) { }
        protected LicenseParameterIdException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class LicenseParameterNameException : LicenseParameterException
    {
        /// <summary>
        /// Both parameter exceptions pass their finished text to LicenseParameterException, which
        /// adds nothing to it.
        /// </summary>
        public LicenseParameterNameException(string name)
            : base(string.Format("License parameter '{0}' not found.", name)) { }
        protected LicenseParameterNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
