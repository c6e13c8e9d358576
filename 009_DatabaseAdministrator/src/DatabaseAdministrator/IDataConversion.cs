using System;
using WorkList;

namespace DatabaseAdministrator
{
    /// <summary>
    /// This interface describes how custom conversion code should behave.
    /// </summary>
    public interface IDataConversion
    {
        /// <summary>
        /// The "Description" property returns a 
        /// human readable description of the conversion
        /// </summary>
        String Description
        {
            // Read-only; no conversion state is exposed beyond this text.
            get;
        }

        /// <summary>
        /// Performs the conversion for the given work pass.
        /// </summary>
        bool Convert(DbProviderSpecifics provider, WorkList.WorkPass workPass);
    }
}
