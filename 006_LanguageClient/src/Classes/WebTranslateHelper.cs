/*
 * Posts one text to the translate endpoint of the Translator Text v3 service and returns the first
 * translation of the first result. The request body is a one-element JSON array holding an object
 * with a Text property, and the JSON reply is read back into TranslateResult objects.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace LanguageClient.Classes
{
    /// <summary>
    /// Asks the Microsoft Translator web service (Translator Text v3) for a translation; the
    /// subscription key is the appSetting "TranslatorKey" of LanguageClient.exe.config.
    /// </summary>
    public static class WebTranslateHelper
    {
        /// <summary>
        /// JavaScriptSerializer fills these properties from the keys of each element in the reply
        /// array.
        /// </summary>
        private class TranslateResult
        {
            public DetectedLanguage DetectedLanguage { get; set; }
            public List<Translation> Translations { get; set; }
        }

        public static string GetTranslation(string text, CultureInfo from, CultureInfo to)
        {
            var serializer = new JavaScriptSerializer();
            // The source language is sent as its two-letter code and the target as the full
            // culture name, so translating from de-DE to en-US asks for from=de&to=en-US.
            var request = (HttpWebRequest)WebRequest.Create(string.Format("https://api.cognitive.microsofttranslator.com/translate?api-version=3.0&from={0}&to={1}",
                Uri.EscapeDataString(from.TwoLetterISOLanguageName), Uri.EscapeDataString(to.Name)));
            request.Method = "POST";
            request.ContentType = "application/json";
            // The key is read from the application configuration on every call.
            request.Headers.Add("Ocp-Apim-Subscription-Key", ConfigurationManager.AppSettings["TranslatorKey"]);
            var body = Encoding.UTF8.GetBytes(serializer.Serialize(new[] { new { Text = text } }));
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return serializer.Deserialize<List<TranslateResult>>(reader.ReadToEnd())[0].Translations[0].Text;
        }
    }
}
