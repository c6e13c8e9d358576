using System;
using System.Globalization;

namespace LanvoTo.WebTime.Bocif.Client
{
    /// <summary>
    /// One server change notice: Type is the operation (Create, Update, Delete, Error), Period is
    /// "start:end" and Message carries error text or a client tag.
    /// </summary>
    public class ResourceChangedEventArgs : EventArgs
    {
        public ResourceChangedEventArgs(ResourceChangedNotification notification)
        {
            Type = notification.Type;
            Resource = notification.Resource;
            SubResource = notification.SubResource;
            Identifier = notification.Identifier;
            Period = notification.Period;
            Message = notification.Message;
        }

        public string Type { get; private set; }
        public string Resource { get; private set; }
        public string SubResource { get; private set; }
        public string Identifier { get; private set; }
        public string Period { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>
    /// Progress of a running request of this session, from the server's "completed/total" status.
    /// </summary>
    public class RequestProgressEventArgs : EventArgs
    {
        public RequestProgressEventArgs(int completed, int total)
        {
            Completed = completed;
            Total = total;
        }

        public int Completed { get; private set; }
        public int Total { get; private set; }

        /// <summary>
        /// A fraction: 0.42 means 42%; a zero total counts as done.
        /// </summary>
        public double ProgressPercentage
        {
            get { return Total > 0 ? (double)Completed / Total : 1.0; }
        }

        internal static RequestProgressEventArgs Parse(QueryStatusNotification status)
        {
            var parts = (status.Status ?? String.Empty).Split('/');
            int completed, total;
            if (parts.Length == 2 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out completed) && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out total))
                return new RequestProgressEventArgs(completed, total);
            return null;
        }
    }
}
