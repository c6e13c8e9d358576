using System.Data;

namespace ExcelClient
{
    /// <summary>
    /// A column of an <see cref="ExcelTable{T}"/>: reads its value from an item and writes it back.
    /// </summary>
    public interface IExcelColumn<T>
    {
        object GetValue(T t);
        void SetValue(T t, object v);
        DataColumn DataColumn { get; }
        string NumberFormat { get; }
    }
}
