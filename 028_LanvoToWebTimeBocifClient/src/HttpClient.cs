/*
 * Get, Post, Put and Delete all go through one Request method. It builds the request with
 * GetRequest from the base class, writes an optional XML body through the shared serializer, and
 * then either deserializes the response as T or drops it. Failures become exceptions in a single
 * catch block that looks at the status code and, where it can, reads an Error document from the
 * failed response.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Text;

namespace LanvoTo.WebTime.Bocif.Client
{
    /// <summary>
    /// Reads and writes Bocif resources as XML (ResourceSerializer) on paths relative to BaseUri.
    /// Request bodies are sent gzip-compressed; 401 gives InvalidCredentialException, a GET
    /// answered 404 gives null, other failures a BocifRequestException with the server's Error.
    /// </summary>
    public class HttpClient : HttpClientBase
    {
        private static readonly ResourceSerializer serializer = new ResourceSerializer();
        /// <summary>
        /// Static, so every HttpClient in the process uses the same body encoding; with None,
        /// EncodingName yields null and no Content-Encoding header is set.
        /// </summary>
        private static ContentEncoding requestEncoding = ContentEncoding.GZip;

        public HttpClient(Uri baseUri) : base(baseUri) { }

        public HttpClient(Uri baseUri, string username, string password) : base(baseUri, username, password) { }

        public T Get<T>(Uri relativeUri)
        {
            // readBody true is what lets a 404 come back as default(T), which is null for
            // reference types.
            return Request<T>(WebRequestMethods.Http.Get, relativeUri, null, true);
        }

        public void Post<T>(Uri relativeUri, T item)
        {
            // readBody is false, so a successful response body is never read; the lambda runs only
            // inside Request, after the headers are set.
            Request<object>(WebRequestMethods.Http.Post, relativeUri, s => serializer.Serialize<T>(item, s, Encoding.UTF8, EncodingName(requestEncoding)), false);
        }

        public void Put<T>(Uri relativeUri, T item)
        {
            Request<object>(WebRequestMethods.Http.Put, relativeUri, s => serializer.Serialize<T>(item, s, Encoding.UTF8, EncodingName(requestEncoding)), false);
        }

        public void Delete(Uri relativeUri)
        {
            Request<object>("DELETE", relativeUri, null, false);
        }

        private static string EncodingName(ContentEncoding encoding)
        {
            return encoding == ContentEncoding.GZip ? "gzip" : encoding == ContentEncoding.Deflate ? "deflate" : null;
        }

        private T Request<T>(string method, Uri relativeUri, Action<Stream> writeBody, bool readBody)
        {
            var request = GetRequest(method, relativeUri);
            if (writeBody != null)
            {
                // Content-Type and Content-Encoding have to be set before GetRequestStream,
                // because HttpWebRequest headers cannot be changed once the request stream is
                // open.
                request.ContentType = "application/xml; charset=utf-8";
                if (requestEncoding != ContentEncoding.None)
                    request.Headers["Content-Encoding"] = EncodingName(requestEncoding);
                writeBody(request.GetRequestStream());
            }
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (!readBody)
                        return default(T);
                    return (T)serializer.Deserialize(typeof(T), response.GetResponseStream(), response.Headers["Content-Encoding"], false);
                }
            }
            catch (WebException we)
            {
                // A WebException that carries no HTTP response, such as a timeout or refused
                // connection, is rethrown unchanged.
                var response = we.Response as HttpWebResponse;
                if (response == null)
                    throw;
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new InvalidCredentialException(we.Message, we);
                // A 404 on Post, Put or Delete falls through to the Error parsing below.
                if (response.StatusCode == HttpStatusCode.NotFound && readBody)
                    return default(T);
                Error error = null;
                // A body that cannot be read as Error leaves error null, so the original
                // WebException is rethrown; for example, a 500 with an HTML page ends at throw;
                // with we.
                try
                {
                    error = serializer.Deserialize<Error>(response.GetResponseStream(), response.Headers["Content-Encoding"], false);
                }
                catch
                {
                }
                if (error == null)
                    throw;
                throw new BocifRequestException(error, we);
            }
        }
    }

    /// <summary>
    /// A refused request with the Error the server sent; Status and Response stay those of the
    /// WebException.
    /// </summary>
    public class BocifRequestException : WebException, IDetailedBocifException
    {
        /// <summary>
        /// error must not be null; the message uses the server's Error.Message and falls back to
        /// the WebException's.
        /// </summary>
        public BocifRequestException(Error error, WebException inner)
            : base(error.Message ?? inner.Message, inner, inner.Status, inner.Response)
        {
            Error = error;
        }

        public Error Error { get; private set; }

        public string Description
        {
            get { return Error.Description; }
        }
    }
}
