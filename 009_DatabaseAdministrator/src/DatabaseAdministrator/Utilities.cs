/*
 * Static helpers used across the program: argument checks that throw ArgumentException, string
 * building and parsing, list comparison, DataRow value setting, timing, and file-path and XML
 * output helpers. Most public methods are thin overloads that fill in default delimiters or values
 * and forward to one full version, so the behaviour lives in that last overload. File output is
 * layered: XmlSerializeToFile calls PrepareFilePath, which may call GetTicksOfMillenium and
 * ConvertToValidFilename to make a name and GetAssemblyDirectoryPath to root a relative path.
 * Every member is static and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Security.Principal;
using System.Reflection;

using System.CodeDom.Compiler;
using System.Runtime.Serialization.Formatters.Binary;

using System.Xml.Serialization;

namespace DatabaseAdministrator	{
    public class Utilities {
        #region ToString Utlities
        /// <summary>
        /// Uses the default delimiters, so name "x" with value 5 appends " [x=5] ".
        /// </summary>
        public static void AppendVariable(ref StringBuilder sb, string name, object value) {
            AppendVariable(ref sb, name, value, " [", "=", "] ");
        }

        public static void AppendVariable(ref StringBuilder sb, string name, object obj, 
            string leftDelim, string equalsDelim, string rightDelim) {
            sb.Append(leftDelim);
            sb.Append(name);
            sb.Append(equalsDelim);
            // A null value is written as the literal <null>, so the slot is never left blank.
            string objString = (obj == null) ? "<null>" : obj.ToString();
            sb.Append(objString);
            sb.Append(rightDelim);
        }
        #endregion

        #region CheckConditions
        /// <summary>
        /// Failed checks throw ArgumentException rather than going through a debug-only assertion,
        /// so they also fire in release builds.
        /// </summary>
        public static void Assert(bool condition) {
            const string messageDefault = "Assertion failed.";
            Assert(condition, messageDefault);
        }
        public static void Assert(bool condition, string message) {
            if (!condition) {
                throw new ArgumentException(message);
            }
        }
        public static void AssertNotNull(Object obj) {
            // With a null name the message reads "Parameter  must not be null." with a gap,
            // because string concatenation treats null as empty.
            AssertNotNull(obj, null);
        }
        public static void AssertNotNull(Object obj, string name) {
            if (obj == null) {
                throw new ArgumentException("Parameter " + name + " must not be null.");
            }
        }
        public static void AssertNotNullOrDbNull(Object obj, string name) {
            // DBNull.Value is a singleton, so a reference comparison catches every database null.
            if (obj == null || obj == DBNull.Value) {
                throw new ArgumentException("Parameter " + name + " must not be null or DbNull.");
            }
        }
        public static void AssertNull(Object obj, string name) {
            if (obj != null) {
                throw new ArgumentException("Parameter " + name + " must be null.");
            }
        }
        public static void AssertNotNullOrEmpty(string value, string name) {
            if (value == null || value.Length == 0) {
                throw new ArgumentException("Parameter " + name + " must not be null or empty.");
            }
        }
        /// <summary>
        /// The objects are typed as object, so != compares references, not values: two equal
        /// strings held in distinct instances fail the check.
        /// </summary>
        public static void AssertSame(object obj1, object obj2) {
            if (obj1 != obj2) {
                throw new ArgumentException("Objects must be the same.");
            }
        }
        /// <summary>
        /// Identity is checked only when both are set; a null on either side passes.
        /// </summary>
        public static void AssertSameUnlessNull(object obj1, object obj2) {
            if (obj1 != null && obj2 != null) {
                AssertSame(obj1, obj2);
            }
        }
        #endregion

        #region List utilities
        /// <summary>
        /// Each string is turned into an IComparable so the overload below can compare the lists
        /// element by element.
        /// </summary>
        public static int CompareLists(List<string> expectedStrings, List<string> actualStrings) {
            List<IComparable> expected = ConvertList(expectedStrings);
            List<IComparable> actual = ConvertList(actualStrings);
            return CompareLists(expected, actual);
        }
        /// <summary>
        /// Returns a sign-style result, with a null list ordered before a non-null one. Equal
        /// counts are compared pairwise and stop at the first non-zero CompareTo. Different counts
        /// skip the contents entirely, so ["b"] against ["a","c"] gives 1 - 2 = -1.
        /// </summary>
        public static int CompareLists(List<IComparable> expected, List<IComparable> actual) {
            int result;
            if (expected == null && actual == null) {
                result = 0;
            }
            else if (expected != null && actual == null) {
                result = 1;
            }
            else if (expected == null && actual != null) {
                result = -1;
            }
            else if (expected.Count == actual.Count) {
                result = 0;
                int count = expected.Count;
                for (int i = 0; i < count; ++i) {
                    result = expected[i].CompareTo(actual[i]);
                    if (result != 0) {
                        break;
                    }
                }
            }
            else {
                result = expected.Count - actual.Count;
            }
            return result;
        }
        public static List<IComparable> ConvertList(List<string> list) {
            List<IComparable> newList = null;
            if (list != null) {
                newList = new List<IComparable>();
                foreach (string s in list) {
                    // string implements IComparable, so the as-cast keeps every element; null
                    // entries stay null.
                    IComparable ic = s as IComparable;
                    newList.Add(ic);
                }
            }
            return newList;
        }
        #endregion

        public static string ConvertToValidFilename(string fileName) {
            return ConvertToValidFilename(fileName, '_');
        }
        public static string ConvertToValidFilename(string fileName, char newChar) {
            // Every character the platform reports as invalid in a file name, path separators
            // included, is replaced; on Windows "a:b" becomes "a_b".
            char[] badChars = Path.GetInvalidFileNameChars();
            foreach (char c in badChars) {
                fileName = fileName.Replace(c, newChar);
            }
            return fileName;
        }
        /// <summary>
        /// Makes an independent copy by binary-serializing the whole object graph to memory and
        /// reading it back. Every object in the graph must be marked serializable, or Serialize
        /// throws.
        /// </summary>
        public static object DeepClone(object obj) {
            object clone = null;
            using (MemoryStream ms = new MemoryStream()) {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                // Rewinds the stream so deserialization starts at the beginning of what was just
                // written.
                ms.Position = 0;
                clone = bf.Deserialize(ms);
            }
            return clone;
        }

        public static string GetAssemblyPath() {
            // GetCallingAssembly resolves to the assembly of the method that called this one,
            // which need not be this assembly.
            Assembly assembly = Assembly.GetCallingAssembly();
            string path = GetAssemblyLocalPath(assembly);
            return path;
        }
        public static string GetAssemblyDirectoryPath() {
            Assembly assembly = Assembly.GetCallingAssembly();
            string path = GetAssemblyLocalPath(assembly);
            string dirPath = Path.GetDirectoryName(path);
            return dirPath;
        }
        private static string GetAssemblyLocalPath(Assembly assembly) {
            // CodeBase is a URI such as a file: URL, so it is parsed with Uri, and LocalPath turns
            // it into an ordinary file-system path.
            string path = assembly.CodeBase;
            Uri uri = new Uri(path);
            string localPath = uri.LocalPath;
            return localPath;
        }

        public static string GetDomainQualifedUserName(string domain, string user) {
            string result = domain + "\\" + user;
            return result;
        }
        public static string GetExceptionMessages(Exception ex) {
            string result = null;
            // Recurses down the InnerException chain and puts each inner message on its own line
            // after "Extra info: ", so a two-level chain yields two lines.
            result = ex.Message;
            if (ex.InnerException != null) {
                result += Environment.NewLine + "Extra info: " + GetExceptionMessages(ex.InnerException);
            }
            return result;
        }

        public static string GetDbCommandInfo(DbCommand cmd) {
            return GetDbCommandInfo("SQL statement: " + Environment.NewLine, cmd);
        }
        public static string GetDbCommandInfo(string text, DbCommand cmd) {
            // Builds the command text followed by one "(name=value)" line per parameter, in
            // collection order; a null parameter value prints as empty.
            string result = text + cmd.CommandText;
            foreach (DbParameter p in cmd.Parameters) {
                result += Environment.NewLine + GetDbCommandParamterInfo(p);
            }
            return result;
        }
        private static string GetDbCommandParamterInfo(DbParameter param) {
            return "(" + param.ParameterName + "=" + param.Value + ")";
        }

        #region StripEnclosingDelimiters
        /// <summary>
        /// Strips parentheses surrounding the string
        /// </summary>
        /// <param name="input">string possibly enclosed in parentheses</param>
        /// <returns>trimmed string without the enclosing parentheses</returns>
        public static string StripEnclosingDelimiters(string input) {
            return StripEnclosingDelimiters(input, '(', ')');
        }
        /// <summary>
        /// Trims first, then removes one delimiter from each end, but only when both are present. "
        /// (abc) " gives "abc", "((a))" gives "(a)", and "(abc" stays "(abc". Null input returns
        /// null.
        /// </summary>
        public static string StripEnclosingDelimiters(string input, char leftDelim, char rightDelim) {
            string result = null;
            if (input != null) {
                string tmpString = input.Trim();
                string startString = new string(leftDelim, 1);
                string endString = new string(rightDelim, 1);
                if (tmpString.StartsWith(startString) && tmpString.EndsWith(endString)) {
                    int lastIndex = tmpString.Length - 1;
                    // The last character is removed before the first, so the precomputed last
                    // index still points at the right character.
                    tmpString = tmpString.Remove(lastIndex).Remove(0, 1);
                }
                result = tmpString;
            }
            return result;
        }
        #endregion
        #region TranslateYesNo
        public static bool TranslateYesNo(string stringYesNo) {
            // Matching ignores case and surrounding whitespace, so " YES " is true; anything else,
            // including an empty string, throws.
            stringYesNo = stringYesNo.Trim().ToLower();
            bool result;
            if (stringYesNo.Equals("yes")) {
                result = true;
            }
            else if (stringYesNo.Equals("no")) {
                result = false;
            }
            else {
                throw new ArgumentException("Argument should match Yes or No.");
            }
            return result;
        }
        #endregion

        #region GetStringDecorated
        public static string GetStringDecorated(string input) {
            return GetStringDecorated(input, null, null);
        }
        public static string GetStringDecorated(string input, string prefix, string suffix) {
            // Wraps the input in a StringBuilder; a null input becomes an empty builder.
            StringBuilder sb = new StringBuilder(input);
            return GetStringDecorated(sb, prefix, suffix);
        }
        public static string GetStringDecorated(StringBuilder sbInput, string prefix, string suffix) {
            return GetStringDecorated(sbInput, prefix, suffix, "***");
        }
        /// <summary>
        /// Each non-null piece is joined by single spaces. Input "hi" with the default "***" decor,
        /// prefix "P" and suffix "S" gives "*** P hi S ***"; with no prefix or suffix it gives "***
        /// hi ***". A null decor drops both ends.
        /// </summary>
        public static string GetStringDecorated(StringBuilder sbInput, string prefix, string suffix, 
            string decor) {
            StringBuilder sb = new StringBuilder();
            if (decor != null) {
                sb.Append(decor);
                sb.Append(" ");
            }
            if (prefix != null) {
                sb.Append(prefix);
                sb.Append(" ");
            }
            if (sbInput != null) {
                sb.Append(sbInput);
            }
            if (suffix != null) {
                sb.Append(" ");
                sb.Append(suffix);
            }
            if (decor != null) {
                sb.Append(" ");
                sb.Append(decor);
            }
            return sb.ToString();
        }
        #endregion

        #region GetStringOrDefault
        /// <summary>
        /// Null input takes the default, which must itself be non-null; an empty string is returned
        /// as is.
        /// </summary>
        public static string GetStringOrDefault(string s, string defaultString) {
            if (s == null) {
                if (defaultString == null) {
                    throw new ArgumentException("GetStringOrDefault: defaultString must not be null.");
                }
                s = defaultString;
            }
            return s;
        }
        #endregion
        #region GetStringOrNull
        /// <summary>
        /// Maps a marker string to null: with the marker "none", the input "none" gives null and
        /// any other value passes through. A null marker turns this into a pass-through that also
        /// accepts null input.
        /// </summary>
        public static string GetStringOrNull(string s, string noValueString) {
            string result = s;
            if (noValueString != null) {
                if (s == null) {
                    throw new ArgumentException("GetStringOrNull: input string must not be null.");
                }
                if (s.Equals(noValueString)) {
                    result = null;
                }
            }            
            return result;
        }
        /// <summary>
        /// A plain null throws, while DBNull.Value yields null; any other value is converted with
        /// ToString.
        /// </summary>
        public static string GetStringOrNull(object input) {
            string result = null;
            if (input == null) {
                throw new ArgumentException("GetStringOrNull: input object must not be null.");
            }
            if (input != DBNull.Value) {
                result = input.ToString();
            }
            return result;
        }
        #endregion
        #region GetIntOrDefault
        /// <summary>
        /// Null and DBNull both fall back to the default. Any other value is unboxed as int, which
        /// needs exactly a boxed Int32; a boxed long or short throws InvalidCastException.
        /// </summary>
        public static int GetIntOrDefault(object input, int defaultValue) {
            int result;
            if (input == null) {
                result = defaultValue;
            }
            else if (input == DBNull.Value) {
                result = defaultValue;
            }
            else {
                result = (int)input;
            }
            return result;
        }
        #endregion

        #region GetFilterExpressionQuotation
        public static string GetFilterExpressionQuotation(string s) {
            // This function doesn't handle embedded single quotation marks
            // (as required by Table.Select()), so it needs to be used carefully,
            // with client palatable inputs.
            const string mark = "'";
            // For "abc" this returns "'abc'".
            string result = mark + s + mark;
            return result;
        }
        #endregion

        #region GetDelimitedListOfNames
        public static string GetDelimitedListOfNames(List<string> names) {
            // A null or empty list gives "()", because the helper returns null and null
            // concatenates as empty.
            string result = "(" + GetCommaSeparatedListOfNames(names, false) + ")";
            return result;
        }
        public static string GetDelimitedListOfNames(List<string> names, bool qualifyNames) {
            string listNames;
            listNames = GetCommaSeparatedListOfNames(names, qualifyNames);
            string result = "(" + listNames + ")";
            return result;
        }
        #endregion
        #region GetCommaSeparatedListOfNames
        public static string GetCommaSeparatedListOfNames(List<string> names, bool qualifyNames) {
            return GetCommaSeparatedListOfNames(names, false, qualifyNames);
        }
        /// <summary>
        /// Appends ", " after every name except the last, and with withNewLine each name also ends
        /// its own line. ["a","b"] with qualifyNames gives "[a], [b]". A null or empty list leaves
        /// the result null, not an empty string.
        /// </summary>
        public static string GetCommaSeparatedListOfNames(List<string> names, bool withNewLine, bool qualifyNames) {
            string result = null;
            const string leftDelim = "[";
            const string rightDelim = "]";
            if (names != null) {
                int i = 0;
                foreach (string name in names) {
                    if (qualifyNames) {
                        result += leftDelim + name + rightDelim;
                    }
                    else {
                        result += name;
                    }
                    // The running index identifies the last element, which gets no trailing comma.
                    if (i < names.Count - 1) {
                        result += ", ";
                        if (withNewLine) {
                            result += Environment.NewLine;
                        }
                    }
                    else if (withNewLine) {
                        result += Environment.NewLine;
                    }
                    ++i;
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Drops the assembly details after the first comma, then the namespace before the last
        /// dot: "System.String, mscorlib" gives "String".
        /// </summary>
        public static string GetSimpleTypeName(string assemblyQualifiedTypeName) {
            string result = null;
            result = GetFirstSubstring(assemblyQualifiedTypeName, ',');
            result = GetLastSubstring(result, '.');
            return result;
        }
        #region GetSubstring
        public static string GetFirstSubstring(string input, char separator) {
            char[] separators = { separator };
            // Split always returns at least one token, so index 0 always exists; input without the
            // separator comes back unchanged.
            string[] tokens = input.Split(separators);
            input = tokens[0];
            return input;
        }

        public static string GetLastSubstring(string input, char separator) {
            char[] separators = { separator };
            string[] tokens = input.Split(separators);
            // The last token is taken, so "A.B.C" with '.' gives "C"; input without the separator
            // comes back whole.
            input = tokens[tokens.Length - 1];
            return input;
        }
        #endregion

        public static void SetValuePaddedString(DataRow dr, string columnName, string value) {
            // The column is looked up by name through the row's table, so the name must exist in
            // that table's Columns.
            DataColumn dc = dr.Table.Columns[columnName];
            SetValuePaddedString(dr, dc, value);
        }
        /// <summary>
        /// Only string columns are accepted: DataType.Name is "String" for System.String, and any
        /// other type throws ApplicationException. The value is right-padded with spaces up to the
        /// column's MaxLength. A longer value is stored unchanged, and PadRight needs MaxLength to
        /// be non-negative.
        /// </summary>
        public static void SetValuePaddedString(DataRow dr, DataColumn dc, string value) {
            string typeName = dc.DataType.Name;
            switch (typeName) {
                case "String":
                case "FixedString":
                    dr[dc] = value.PadRight(dc.MaxLength);
                    break;
                default:
                    throw new ApplicationException("Unexpected data type : " + typeName);
            }
        }
        public static void SetValue(DataRow dr, string columnName, object value) {
            DataColumn dc = dr.Table.Columns[columnName];
            SetValue(dr, dc, value);
        }
        public static void SetValue(DataRow dr, DataColumn dc, object value) {
            dr[dc] = value;
        }

        /// <summary>
        /// Finds the first occurrence, then searches again starting just past it, so matches cannot
        /// overlap: "abcab" with "ab" is true, but "aaa" with "aa" is false.
        /// </summary>
        public static bool StringContainsDuplicate(string input, string subString) {
            bool contains = false;
            int pos;
            pos = input.IndexOf(subString);
            if (pos != -1) {
                pos += subString.Length;
                pos = input.IndexOf(subString, pos);
                contains = (pos != -1);
            }
            return contains;
        }

        public static long GetTicksSince(DateTime dti) {
            // Uses local time and returns 100-nanosecond ticks; a dti in the future gives a
            // negative value.
            DateTime now = DateTime.Now;
            TimeSpan ts = now.Subtract(dti);
            long elapsed = ts.Ticks;
            return elapsed;
        }
        public static long GetTicksOfMillenium() {
            // Counts ticks since a fixed reference date, giving a value that grows with the clock;
            // PrepareFilePath uses it to make generated names distinct.
            DateTime millenium = new DateTime(2000, 1, 1);
            long ticksSinceMillenium = GetTicksSince(millenium);
            return ticksSinceMillenium;
        }

        public static bool MatchObjects(object expected, object actual) {
            // Two nulls match, a single null never matches, and otherwise the result follows
            // expected.Equals.
            bool match = (expected == null && actual == null);
            if (! match) {
                match = (expected != null && actual != null && expected.Equals(actual));
            }
            return match;
        }

        #region PrepareFilePath
        public static string PrepareFilePath(string fileName, string extension) {
            return PrepareFilePath(fileName, extension, null);
        }
        /// <summary>
        /// Builds a full path in three steps: invent a name when none is given, add the extension
        /// if the name has none, and root a relative name under the directory from
        /// GetAssemblyDirectoryPath. An absolute path that already has an extension comes back
        /// unchanged.
        /// </summary>
        public static string PrepareFilePath(string fileName, string extension, object obj) {
            if (fileName == null) {
                if (obj != null) {
                    fileName = obj.ToString();
                    long mt = Utilities.GetTicksOfMillenium();
                    // The seed is the tick count divided by 100000 and reduced modulo 1000000000
                    // so that it fits in an int, and Next(100, 999) then yields 100 to 998. The
                    // name becomes the object's text, the tick count and that number joined by
                    // underscores, for example "Info_<ticks>_417".
                    int index = (int)((mt / 100000) % 1000000000);
                    int ml = new Random(index).Next(100, 999);
                    fileName = fileName + "_" + mt + "_" + ml;
                    // Replaces any characters from the object's text that cannot appear in a file
                    // name.
                    fileName = Utilities.ConvertToValidFilename(fileName);
                }
                else {
                    // Without an object to name from, Path supplies a random file name.
                    fileName = Path.GetRandomFileName();
                }
            }
            // HasExtension checks the name itself, so a caller's "data.txt" keeps .txt even when
            // ".xml" is requested; "xml" and ".xml" both produce a single dot.
            if (extension != null && !Path.HasExtension(fileName)) {
                if (extension.StartsWith(".")) {
                    fileName += extension;
                }
                else {
                    fileName = fileName + "." + extension;
                }
            }
            if (!Path.IsPathRooted(fileName)) {
                string assemblyDir = GetAssemblyDirectoryPath();
                fileName = Path.Combine(assemblyDir, fileName);
            }
            return fileName;
        }
        #endregion

        #region XmlSerialization
        public static void XmlSerializeToFile(string fileName, object obj) {
            // A null fileName is built from obj.ToString(), and .xml is added only when the name
            // lacks an extension.
            fileName = PrepareFilePath(fileName, ".xml", obj);
            XmlSerializer ser = new XmlSerializer(obj.GetType());
            TextWriter wr = new StreamWriter(fileName);
            // The finally block closes the writer even if Serialize throws, so the file handle is
            // released and a partly written file may remain.
            try {
                ser.Serialize(wr, obj);
            }
            finally {
                wr.Close();
            }
        }
        public static void XmlSerializeToFile(object obj) {
            XmlSerializeToFile(null, obj);
        }
        #endregion XmlSerialization
    }
}
