namespace LanvoTo.WebTime.Bocif
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>Exception thrown in service(s).</summary>
    [Serializable]
    public class ResourceException : Exception
    {
        /// <summary>
        /// Must be written in GetObjectData and read in the serialization constructor under the
        /// same key "description".
        /// </summary>
        private string description;

        /// <summary>Creates new exception.</summary>
        public ResourceException(string message)
            : base(message)
        {
        }

        /// <summary>Creates new exception.</summary>
        public ResourceException(string message, string description)
            : base(message)
        {
            this.description = description;
        }

        /// <summary>Creates new exception.</summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public ResourceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the "description" entry that GetObjectData writes.
            description = info.GetString("description");
        }

        /// <summary>Description</summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        /// Get Object Data.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("description", description);
        }
    }
}
