/*
 * Holds process-wide typed key/value preferences in one lazily created instance whose dictionary
 * all static accessors share. When a WPF application is running, construction loads the values
 * from Preferences.xml under the local application data folder, unless Shift is held at that
 * moment. It also hooks Application.Exit to write the values back. Values are stored as boxed
 * objects, and type handlers use XmlConvert to turn string, bool, int, double and DateTime values
 * into XML text and back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.ViewModels
{
    public class Preferences
    {
        /// <summary>
        /// Each handler pairs a CLR type with the type attribute name written to the file; only a
        /// value whose runtime type exactly matches one of these types is saved.
        /// </summary>
        static TypeHandler[] typeHandlers = new[]
        {
            new TypeHandler()
            {
                Type = typeof(string),
                TypeName = "string",
                Write = (o) => (string)o,
                Read = (s) => s
            },
            new TypeHandler()
            {
                Type = typeof(bool),
                TypeName = "boolean",
                Write = (o) => XmlConvert.ToString((bool)o),
                Read = (s) => XmlConvert.ToBoolean(s)
            },
            new TypeHandler()
            {
                Type = typeof(int),
                TypeName = "int",
                Write = (o) => XmlConvert.ToString((int)o),
                Read = (s) => XmlConvert.ToInt32(s)
            },
            new TypeHandler()
            {
                Type = typeof(double),
                TypeName = "double",
                Write = (o) => XmlConvert.ToString((double)o),
                Read = (s) => XmlConvert.ToDouble(s)
            },
            new TypeHandler()
            {
                Type = typeof(DateTime),
                TypeName = "datetime",
                Write = (o) => XmlConvert.ToString((DateTime)o, XmlDateTimeSerializationMode.RoundtripKind),
                Read = (s) => XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.RoundtripKind)
            },
        };

        private class PreferenceSingleton
        {
            /// <summary>
            /// The explicit static constructor keeps the instance from being created before
            /// PreferenceSingleton is first touched, which happens on the first static accessor
            /// call.
            /// </summary>
            static PreferenceSingleton()
            {
            }

            internal static readonly Preferences instance = new Preferences();
        }

        public static void TryGetValue<T>(string key, Action<T> setter, T defaultValue)
        {
            object value;
            if (PreferenceSingleton.instance.preferences.TryGetValue(key, out value))
            {
                // The stored object is cast straight to T, so asking for the wrong type throws
                // InvalidCastException, for example reading a saved boolean as a string.
                setter((T)value);
            }
            else
            {
                setter(defaultValue);
            }
        }

        public static bool TryGetValue<T>(string key, out T value)
        {
            object val;
            if (PreferenceSingleton.instance.preferences.TryGetValue(key, out val))
            {
                value = (T)val;
                return true;
            }
            value = default(T);
            return false;
        }

        public static T GetValueOrDefault<T>(string key)
        {
            return GetValueOrDefault(key, default(T));
        }

        public static T GetValueOrDefault<T>(string key, T defaultValue)
        {
            object val;
            if (PreferenceSingleton.instance.preferences.TryGetValue(key, out val))
            {
                return (T)val;
            }
            return defaultValue;
        }

        public static void SetValue<T>(string key, T value)
        {
            // A null reference or an empty Nullable deletes the key instead of storing null.
            if (object.ReferenceEquals(value, null))
            {
                PreferenceSingleton.instance.preferences.Remove(key);
                return;
            }
            PreferenceSingleton.instance.preferences[key] = value;
        }

        public static void ClearOnNextSave()
        {
            // Only sets a flag: the values stay in memory, and the file is deleted at the next
            // save instead of being rewritten.
            PreferenceSingleton.instance.clearOnSave = true;
        }

        [Conditional("DEBUG")]
        static void ValidateType(Type type)
        {
            var firstOrDefault = typeHandlers.FirstOrDefault(h => h.Type == type);
            if (firstOrDefault == null)
            {
                throw new ArgumentException("Unsupported preference type.");
            }
        }

        private class TypeHandler
        {
            public Type Type { get; set; }
            public string TypeName { get; set; }
            public Func<string, object> Read { get; set; }
            public Func<object, string> Write { get; set; }
        }

        //--- Instance properties
        private Dictionary<string, object> preferences;
        bool clearOnSave;

        private Preferences()
        {
            preferences = new Dictionary<string, object>();
            // Without a WPF application nothing is loaded or saved, and values live only in
            // memory.
            if (Application.Current != null)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
                {
                    TryLoadPreferences();
                }
                Application.Current.Exit += (s, e) =>
                    {
                        TrySavePreferences();
                    };
            }
        }

        void TryLoadPreferences()
        {
            try
            {
                XDocument doc;
                // DTD processing is prohibited and no resolver is set, so the document cannot pull
                // in external content.
                using (var reader = XmlReader.Create(GetPreferencesFilename(), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    doc = XDocument.Load(reader);
                }
                foreach (var eachElement in doc.Element("Preferences").Elements())
                {
                    var typeattr = eachElement.Attribute("type");
                    if (typeattr != null)
                    {
                        var handler = typeHandlers.FirstOrDefault(h => h.TypeName == typeattr.Value);
                        if (handler != null)
                        {
                            // The element name becomes the key, and elements without a type
                            // attribute or with an unknown type name are skipped. Any failure,
                            // such as a missing file, ends loading silently; values read before
                            // the failure are kept.
                            preferences[eachElement.Name.LocalName] = handler.Read(eachElement.Value);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        void TrySavePreferences()
        {
            try
            {
                if (clearOnSave)
                {
                    File.Delete(GetPreferencesFilename());
                }
                else if (preferences != null)
                {
                    // Keys are sorted to give a stable file, and each entry becomes an element
                    // such as <Client_UseDecimalHours
                    // type="boolean">true</Client_UseDecimalHours>. A key that is not a valid XML
                    // name throws here, and the catch leaves the file untouched.
                    var doc = new XDocument(new XElement("Preferences", preferences
                        .Where(p => p.Value != null)
                        .OrderBy(p => p.Key)
                        .Select(p => new { Preference = p, Handler = typeHandlers.FirstOrDefault(h => h.Type == p.Value.GetType()) })
                        .Where(ph => ph.Handler != null)
                        .Select(p => {
                            var preference = p.Preference;
                            return new XElement(preference.Key, new XAttribute("type", p.Handler.TypeName), p.Handler.Write(p.Preference.Value));
                        })
                        )
                        );
                    doc.Save(GetPreferencesFilename());
                }
            }
            catch
            {
            }
        }

        public static string GetPreferencesFilename()
        {
            return Path.Combine(GetLocalApplicationDataDirectory(), "Preferences.xml");
        }

        /// <summary>
        /// Creates LocalApplicationData\LanvoTo\&lt;entry assembly name&gt; when it is missing.
        /// </summary>
        private static string GetLocalApplicationDataDirectory()
        {
            string entryAssemblyName = Assembly.GetEntryAssembly().GetName().Name;
            var lappdata = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var company = Path.Combine(lappdata, "LanvoTo");
            var thisFolder = Path.Combine(company, entryAssemblyName);
            // Creates the parent folder and then the per-assembly folder, so callers always get a
            // path that exists.
            if (!Directory.Exists(company))
            {
                Directory.CreateDirectory(company);
            }
            if (!Directory.Exists(thisFolder))
            {
                Directory.CreateDirectory(thisFolder);
            }
            return thisFolder;
        }
    }
}
