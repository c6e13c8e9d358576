using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DateSetEditorTest
{
    /// <summary>
    /// Copies date sets through the clipboard as their XML form, under a format of their own.
    /// </summary>
    public static class DateSetClipboard
    {
        const string Format = "PRITANEX.Shared.DateSet";
        static readonly XmlSerializer serializer = new XmlSerializer(typeof(PRITANEX.Shared.DateSet.DateSet));

        public static void PutDateSet(PRITANEX.Shared.DateSet.DateSet dateSet)
        {
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, dateSet);
            DataObject data = new DataObject();
            data.SetData(Format, writer.ToString());
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// Null when the clipboard holds no date set.
        /// </summary>
        public static PRITANEX.Shared.DateSet.DateSet GetDateSet()
        {
            IDataObject data = Clipboard.GetDataObject();
            string xml = data == null ? null : data.GetData(Format) as string;
            if (xml == null)
                return null;
            return (PRITANEX.Shared.DateSet.DateSet)serializer.Deserialize(new StringReader(xml));
        }
    }
}
