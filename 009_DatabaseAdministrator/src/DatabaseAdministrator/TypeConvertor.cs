/*
 * A single switch that maps each DbType to the CLR type its values are read as. Several DbTypes
 * share a target: the four string kinds and Xml give string, Currency, Decimal and VarNumeric give
 * decimal, and Date, DateTime and DateTime2 give DateTime.
 */
using System;
using System.Data;

namespace DatabaseAdministrator
{
    /// <summary>
    /// Maps a provider-independent DbType to the .NET type that holds its values.
    /// </summary>
    public class TypeConvertor
    {
        public static Type ToNetType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.AnsiString:
                case DbType.AnsiStringFixedLength:
                case DbType.String:
                case DbType.StringFixedLength:
                case DbType.Xml: return typeof(string);
                case DbType.Binary: return typeof(byte[]);
                case DbType.Boolean: return typeof(bool);
                case DbType.Byte: return typeof(byte);
                case DbType.SByte: return typeof(sbyte);
                case DbType.Int16: return typeof(short);
                case DbType.Int32: return typeof(int);
                case DbType.Int64: return typeof(long);
                case DbType.UInt16: return typeof(ushort);
                case DbType.UInt32: return typeof(uint);
                case DbType.UInt64: return typeof(ulong);
                case DbType.Currency:
                case DbType.Decimal:
                case DbType.VarNumeric: return typeof(decimal);
                case DbType.Double: return typeof(double);
                case DbType.Single: return typeof(float);
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2: return typeof(DateTime);
                case DbType.DateTimeOffset: return typeof(DateTimeOffset);
                // Time maps to TimeSpan, not to DateTime.
                case DbType.Time: return typeof(TimeSpan);
                case DbType.Guid: return typeof(Guid);
                // Every DbType not listed, such as Object, falls back to object, so the method
                // never returns null.
                default: return typeof(object);
            }
        }
    }
}
