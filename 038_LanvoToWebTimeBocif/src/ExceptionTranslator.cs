/*
 * Turns an exception raised while handling a REST request into an HTTP status code and an XML
 * error body. The status comes from a lookup on the exception's exact type and falls back to 500.
 * The exception is logged under a fresh GUID, and the same GUID goes into the body so that a
 * client's error can be matched to its log line. The body is not written here: Translate returns a
 * deferred action, which the caller runs after it has set the status and headers.
 */
using PRITANEX.Logger;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using LanvoTo.Bocif.Server;

namespace LanvoTo.WebTime.Bocif
{
	public static class ExceptionTranslator
	{
		static Log log = LogHandler.CreateLogger("bocif.rest");

		/// <summary>
		/// Lookup is by exact runtime type, so subclasses are not matched; ArgumentNullException,
		/// for instance, derives from ArgumentException but still falls through to 500.
		/// </summary>
		static Dictionary<Type, HttpStatusCode> codeMap = new Dictionary<Type, HttpStatusCode>() {
            { typeof(ArgumentException), HttpStatusCode.BadRequest },
            { typeof(ValueMissingException), HttpStatusCode.BadRequest },
            { typeof(InvalidValueException), HttpStatusCode.BadRequest },
            { typeof(ResourceDoesNotExistException), HttpStatusCode.NotFound },
            { typeof(ResourceAlreadyExistsException), HttpStatusCode.Conflict },
            { typeof(ResourceLockedException), HttpStatusCode.Forbidden },
            { typeof(UnauthorizedAccessException), HttpStatusCode.Forbidden },
			{ typeof(NotSupportedException), HttpStatusCode.NotImplemented },
		};

		public static HttpStatusCode Translate(Exception e, string[] acceptTypes, string acceptEncoding, HttpListenerResponse response, out Action deferredOutput, out string statusDescription) {
			HttpStatusCode statusCode;
			string description = null;
			deferredOutput = null;
			statusDescription = null;
			if (!codeMap.TryGetValue(e.GetType(), out statusCode)) {
				statusCode = HttpStatusCode.InternalServerError;
			}
			// The message is filtered because it becomes the reason phrase on the HTTP status
			// line, which cannot carry control characters.
			statusDescription = StripStatusControlCharacters(e.Message);
			if (e is ResourceException) {
				description = ((ResourceException)e).Description;
			}

			var guid = Guid.NewGuid();
			log.Warn(string.Format("Request error (id: {0})", guid.ToString()), e);

			Error errInfo = new Error {
				Message = e.Message,
				Description = description,
				Identifier = guid.ToString(),
				DebugInformation = IsDebug ? e.ToString() : null
			};
			// UTF-8 without a byte-order mark, so the serialized body does not begin with BOM
			// bytes.
			response.ContentEncoding = new UTF8Encoding(false);
			string contentEncoding;
			deferredOutput = ServerResourceSerializer.SerializeDeferred(errInfo, response.OutputStream, acceptEncoding, out contentEncoding, response.ContentEncoding);
			// The Content-Encoding header is set only when the serializer chose an encoding from
			// the client's Accept-Encoding.
			if (contentEncoding != null) {
				response.Headers["Content-Encoding"] = contentEncoding;
			}
			response.ContentType = "application/xml";
			return statusCode;
		}

		static string StripStatusControlCharacters(string text) {
			var sb = new StringBuilder();
			for (int n = 0; n < text.Length; n++) {
				// Each character is masked to its low 8 bits, e.g. U+0141 (0x141) becomes 0x41
				// 'A'; then codes below 32 other than tab, and DEL (127), are dropped, so
				// "bad\nvalue" becomes "badvalue".
				char c = (char)(255 & text[n]);
				if ((c >= 32 || c == '\t') && c != 127) {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		static bool IsDebug {
			// Always false, so DebugInformation is never filled in and stack traces are not sent
			// to clients.
			get { return false; }
		}

	}
}
