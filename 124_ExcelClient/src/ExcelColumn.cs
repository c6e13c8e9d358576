/*
 * Describes one column of a table that maps items of type T to cell values of type V. A getter
 * reads a value out of an item, and a setter writes a cell value back into it. The column also
 * supplies its DataColumn, a number format and an optional list of allowed values. Nulls on the
 * item side become DBNull.Value in the data table, and they turn back into null when values are
 * written to an item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LanvoTo.WebTime.ViewModels;

namespace ExcelClient
{
    public class ExcelColumn<T, V> : IExcelColumn<T>
    {
        private string header;
        private Action<T, V> setter;
        private Func<T, V> getter;
        private Func<IEnumerable<V>> supportedValues;
        private string numberFormat;

        public ExcelColumn(string header, Action<T, V> setter, Func<T, V> getter) : this(header, setter, getter, null, null) { }
        public ExcelColumn(string header, Action<T, V> setter, Func<T, V> getter, Func<IEnumerable<V>> supportedValues) : this(header, setter, getter, supportedValues, null) { }
        public ExcelColumn(string header, Action<T, V> setter, Func<T, V> getter, Func<IEnumerable<V>> supportedValues, string numberFormat)
        {
            this.header = header;
            this.setter = setter;
            this.getter = getter;
            this.supportedValues = supportedValues;
            this.numberFormat = numberFormat;
        }

        public object GetValue(T t)
        {
            // Boxing to object before the null check lets a null V, including an empty nullable,
            // map to DBNull.Value.
            return (object)getter(t) ?? DBNull.Value;
        }

        public void SetValue(T t, object v)
        {
            if (v == DBNull.Value) v = null;
            // v must be a boxed V or null; for a non-nullable value type V, a null cannot be
            // unboxed.
            setter(t, (V)v);
        }

        public void ChangeGetter(Func<T, V> newFunction)
        {
            this.getter = newFunction;
        }

        public int Id { get; set; }

        public DataColumn DataColumn
        {
            get
            {
                var type = typeof(V);
                // DataColumn does not accept Nullable types, so DateTime? and double? map to their
                // underlying types and nulls are stored as DBNull.
                if (type == typeof(DateTime?)) type = typeof(DateTime);
                if (type == typeof(double?)) type = typeof(double);
                return new DataColumn(header, type);
            }
        }

        public string ValidationString
        {
            get
            {
                if (supportedValues != null)
                {
                    // Each value is followed by the list separator, and its commas are swapped for
                    // a look-alike character; with values A and B and separator ';' the result is
                    // "A;B;".
                    return string.Concat((from v in supportedValues()
                            select v.ToString().Replace(",", "ˏ") + ListSeparator).ToArray());
                }

                return null;
            }
        }

        public static string ListSeparator
        {
            get { return Localization.OriginalCulture.TextInfo.ListSeparator; }
        }

        public string NumberFormat
        {
            get
            {
                if (numberFormat != null) return numberFormat;
                // Strings get the text format "@" so Excel keeps them as typed rather than
                // converting them.
                if (typeof(V) == typeof(string)) return "@";
                if (typeof(V) == typeof(DateTime) || typeof(V) == typeof(DateTime?)) return "yyyy-mm-dd";
                return "General";
            }
        }
    }
}
