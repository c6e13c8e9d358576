/*
 * Turns report data objects into rendered report bytes. It serializes them with XmlSerializer into
 * an XmlDocument and passes that, with a layout document, to ReportBuilder. Two helpers build
 * fixed layouts for plain text: one gives a single page header plus body text, the other a
 * Repeater that gives each Section its own numbered header and text. ReportData is a base for data
 * sources: Generate calls its protected hooks in a fixed order, and Serialize turns the collected
 * data into XML.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Text;

namespace LanvoTo.Component.Reports
{
    //Application Block för att skapa rapporter med flexibel layout för datat
    public class ReportHelper
    {
        /// <summary>
        /// The serializer writes straight into the empty document through a navigator writer, and
        /// disposing the writer completes the document before ReportBuilder reads it. The data's id
        /// attributes must match the layout's Item ids for anything to be drawn.
        /// </summary>
        public static byte[] GenerateReport(XmlReportData reportData, XmlDocument layoutDocument)
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(XmlReportData));
            XmlDocument dataDocument = new XmlDocument();

            using (XmlWriter wr = dataDocument.CreateNavigator().AppendChild())
            {
                serializer.Serialize(wr, reportData);
            }

            ReportBuilder pdfbuilder = new ReportBuilder(layoutDocument, dataDocument);
            // Save lays out the report and writes it to the memory stream; ToArray copies all
            // written bytes regardless of the stream's position.
            MemoryStream stream = new MemoryStream();
            pdfbuilder.Save(stream);
            return stream.ToArray();
        }


        public static byte[] GenerateTextReport(string header, string subheader, string text)
        {
            XmlDocument doc = new XmlDocument();
            // The children of the PageHeader item only become the header's stored layout; the
            // header content itself comes from the data node's children. The body text is drawn at
            // 3 mm.
            doc.LoadXml(@"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='PageHeader'>
                    <Item id='TextSubHeader' type='Text' />
                    <Item id='TextHeader' type='Header' />
                  </Item>
                  <Item id='TextData' type='Text' FontSize='3'/>
                </ReportLayout>");

            XmlReportData data = new XmlReportData();
            XmlPageHeader pageheader = new XmlPageHeader("PageHeader");
            pageheader.AddHeader(new XmlReportHeader() { Id = "TextHeader", Value = header});
            pageheader.AddText(new XmlReportText() { Id = "TextSubHeader", Value = subheader});
                        
            data.AddPageHeader(pageheader);
            data.AddText("TextData", text);

            return GenerateReport(data, doc);
        }

        public static byte[] GenerateTextReportWithPageBreak(List<Section>sections)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(@"<?xml version='1.0' encoding='utf-8'?>
                <ReportLayout>
                  <Item id='Texts' type='Repeater'>
                    <Item id='PageHeader_*'>
                      <Item id='TextSubHeader' type='Text' />
                      <Item id='TextHeader' type='Header' />
                    </Item>
                    <Item id='TextData_*' type='Text' FontSize='3'/>
                    <Item id='PageBreak'/>
                  </Item>
                </ReportLayout>");
                        
            // Numbering starts at 1 to match the Repeater, which stops at the first missing
            // number. For example, two sections give PageHeader_1, TextData_1, PageHeader_2 and
            // TextData_2, with a page break only between them. An empty list leaves the report
            // with nothing from the Repeater.
            int i = 1;
            XmlReportData data = new XmlReportData();
            foreach (Section section in sections)
            {
                XmlPageHeader pageheader = new XmlPageHeader("PageHeader_" + i);
                pageheader.AddHeader(new XmlReportHeader() { Id = "TextHeader", Value = section.Header });
                pageheader.AddText(new XmlReportText() { Id = "TextSubHeader", Value = section.SubHeader});
                data.AddPageHeader(pageheader);
                data.AddText("TextData_" + i, section.Text);
                i++;
            }
            return GenerateReport(data, doc);
        }
    }

    /// <summary>
    /// One repeated block for GenerateTextReportWithPageBreak: a header, a sub header and body
    /// text.
    /// </summary>
    public class Section
    {
        public string Header { get; set; }
        public string SubHeader { get; set; }
        public string Text { get; set; }              
    }


    public class ReportData
    {
        protected System.Collections.Hashtable dataHashtable;
        protected XmlReportData reportData;

        public ReportData()
        {
            dataHashtable = new System.Collections.Hashtable();
        }

        public virtual void GetData()
        {
        }

        protected virtual void ToTableRow(object o)
        { 
        }

        protected virtual void AddTextFields()
        {
        }

        protected virtual void AddReportHeaders()
        {
        }

        protected virtual void AddReportTables()
        {
        }

        protected virtual void AddReportPageHeader()
        {
        }

        /// <summary>
        /// Calls the hooks in a fixed order: text fields, headers, tables, then the page header.
        /// </summary>
        public void Generate()
        {
            AddTextFields();
            AddReportHeaders();
            AddReportTables();
            AddReportPageHeader();
        }

        protected void AddText(string id, string text)
        {
            reportData.AddText(id, text);
        }

        protected void AddHeader(string id, string text)
        {
            reportData.AddHeader(id, text);
        }

        protected void AddTable(XmlReportTable table)
        {
            reportData.AddTable(table);
        }

        protected void AddPageHeader(XmlPageHeader pageHeader)
        {
            reportData.AddPageHeader(pageHeader);
        }

        /// <summary>
        /// Writes reportData as XML to a memory stream and loads the UTF-8 decoded bytes back as an
        /// XmlDocument.
        /// </summary>
        public XmlDocument Serialize()
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(XmlReportData));

            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);

            try
            {
                serializer.Serialize(writer, reportData);
            }
            catch (Exception e)
            {
                e.Message.ToString();
            }
            byte[] buffer = stream.ToArray();
            writer.Close();

            System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
            string XML = enc.GetString(buffer);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(XML);

            return doc;
        }
    }
}
