/*
 * Lays out a report onto Root.Reports pages from two XML documents: a layout tree of Item nodes,
 * and a data tree whose elements carry matching id attributes. Create walks the layout items in
 * order, expanding Repeater items for numbered ids. It hands each item to HandleItem, which finds
 * the data node by id and draws text or tables at a running y position in millimetres. Page-header
 * data is only recorded per page during that pass; headers and footers are drawn across every page
 * afterwards. The field fp is the shared current font that DrawString reads, so callers set it
 * just before each string. Save runs Create when no current page exists yet.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Root.Reports;
using System.Drawing;

namespace LanvoTo.Component.Reports
{
    /// <summary>
    /// Thrown by the table-drawing methods when the library rejects a cell, with the library's
    /// ReportException kept as the inner exception.
    /// </summary>
    [Serializable]
    class LayoutException : Exception
    {
        public LayoutException() : base() { }
        public LayoutException(string message) : base(message) { }
        public LayoutException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Deserialization constructor that a [Serializable] exception needs so it can be rebuilt
        /// from SerializationInfo.
        /// </summary>
        protected LayoutException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    class DataException : Exception
    {
        public DataException() : base() { }
        public DataException(string message) : base(message) { }
        public DataException(string message, Exception inner) : base(message, inner) { }

        protected DataException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    public class ReportBuilder : Root.Reports.Report
    {
        private static string versionText;
        /// <summary>
        /// Builds the footer's centre text once per process from the executing assembly's file
        /// version. Any failure is swallowed and leaves versionText null.
        /// </summary>
        static ReportBuilder()
        {
            try
            {
                versionText = string.Format("webTime {0}",
                    System.Diagnostics.FileVersionInfo.GetVersionInfo(
                    System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion);
            }catch
            {
            }
        }

        /// <summary>
        /// Page geometry in millimetres: content runs from x 20 to 195, a width of 175, and between
        /// y 24 and 278. Body content starts at y pageHeaderHeight on each page, leaving room for
        /// the header drawn later. Text moves to a new page once y passes rPosBottom minus
        /// pageFooterHeight, which is 268.
        /// </summary>
        double rPosLeft = 20;
        double rPosRight = 195;
        double rPosTop = 24;
        double rPosBottom = 278;
        /// <summary>
        /// HandleItem sets this before each table and Tlm_NewContainer clears it. As a result, only
        /// a table's first container may share a page with content above it.
        /// </summary>
        bool firstTablePage = true;
        double pageHeaderHeight = 30;
        double pageFooterHeight = 10;

        /// <summary>
        /// fp is the current font read by DrawString, and HandleItem and DrawPageHeader replace it
        /// before each string. The other three fonts are set in Create and not changed afterwards.
        /// </summary>
        Root.Reports.FontDef fd;
        Root.Reports.FontProp fp;
        Root.Reports.FontProp fp_Title;
        Root.Reports.FontProp fp_Small;

        int startTable;
        /// <summary>
        /// Y at which Tlm_NewContainer places the next table container. DrawTable seeds it with the
        /// table's start y, and it drops to pageHeaderHeight once a table moves to a new page.
        /// </summary>
        double tableYOffset;

        /// <summary>
        /// Maps a Page object to the data node of its page header. It also maps the string key of
        /// page number plus "layout" (for example "3layout") to that header's layout Item.
        /// DrawPageHeader reads both entries after all pages exist.
        /// </summary>
        System.Collections.Hashtable PageHeaders = new System.Collections.Hashtable();
        /// <summary>
        /// Header data and layout most recently picked up by DrawPageHeader. Because they are
        /// fields, a page with no entry of its own reuses the header of an earlier page in the same
        /// pass.
        /// </summary>
        System.Xml.XmlNode cur_Header;
        System.Xml.XmlNode cur_HeaderLayout;
        System.Xml.XmlDocument docLayout;
        System.Xml.XmlDocument docData;

        /// <summary>
        /// Only stores the two documents; nothing is laid out until Create runs.
        /// </summary>
        public ReportBuilder(XmlDocument docLayout, XmlDocument docData)
        {
            this.docLayout = docLayout;
            this.docData = docData;
        }

        /// <summary>
        /// Builds all pages, passing height from item to item and starting at pageHeaderHeight on
        /// the first page. Headers and footers come last: the footer needs the final page count,
        /// and the headers need every page's recorded header data.
        /// </summary>
        protected override void Create()
        {
            fd = new Root.Reports.FontDef(this, Root.Reports.FontDef.StandardFont.Helvetica);
            fp = new Root.Reports.FontPropMM(fd, 3);
            fp_Title = new Root.Reports.FontPropMM(fd, 20);
            fp_Small = new Root.Reports.FontPropMM(fd, 1.9);
            fp_Title.bBold = true;
            Root.Reports.Page page = new Root.Reports.Page(this);        
            string id;
            double height = pageHeaderHeight;
            int n = 1;
            bool end;
            bool end_next;
            foreach (System.Xml.XmlNode layoutItem in docLayout.SelectNodes("ReportLayout/Item")) { 
                                  
                #region Repeater
                // A Repeater draws its child Items again and again, with each '*' in their ids
                // replaced by n = 1, 2, 3 and so on. It continues while the data holds every
                // child's id for the current n. For example, with data PageHeader_1, TextData_1,
                // PageHeader_2 and TextData_2, rounds 1 and 2 are drawn and round 3 ends the loop.
                if (layoutItem.Attributes["type"] != null && layoutItem.Attributes["type"].Value.ToLower().Equals("repeater"))
                {
                    end = true;
                    end_next = false;
                    while (end)               
                    {
                        // check if there is data in the node id
                        System.Xml.XmlNode firstdataitem = layoutItem.SelectSingleNode("Item");
                        // The first child needs an id attribute; its presence in the data decides
                        // whether this round happens at all.
                        id = firstdataitem.Attributes["id"].Value;        
                        // all items must not need the page number
                        if (id.Contains("*"))
                        {
                            id = id.Replace("*", n.ToString());
                        }
                        if (GetNodeWithID(docData, id) != null)
                        {                               
                            // if there are items that missing, set end to false and don't print
                            // the ones with data.
                            foreach (System.Xml.XmlNode item in layoutItem.SelectNodes("Item"))
                            {
                                id = item.Attributes["id"].Value;
                                if (id.Contains("*"))
                                {
                                    id = id.Replace("*", n.ToString());
                                }
                                if (!id.Equals("PageBreak") && 
                                    !id.Equals("PageBreak") && 
                                    GetNodeWithID(docData, id) == null)
                                {
                                    end = false;
                                    break;
                                }                                
                            }
                            // check if next page got any data
                            foreach (System.Xml.XmlNode item in layoutItem.SelectNodes("Item"))
                            {
                                // Looks ahead to round n+1. If any non-PageBreak child is missing
                                // there, end_next becomes true and this round's PageBreak is left
                                // out, so the report does not end on an empty page. In the
                                // example, round 2 finds PageHeader_3 missing and so drops its
                                // PageBreak.
                                id = item.Attributes["id"].Value;
                                // all items must not need the page number
                                if (id.Contains("*"))
                                {
                                    id = id.Replace("*", (n+1).ToString());
                                }
                                if (!id.Equals("PageBreak") &&
                                    !id.Equals("PageBreak") &&
                                    GetNodeWithID(docData, id) == null)
                                {
                                    end_next = true;
                                    break;
                                }
                                else
                                    end_next = false;
                            }
                            
                            // If we didn't find any items not in the datafile, only print
                            // items that got data.
                            if (end)
                            {
                                foreach (System.Xml.XmlNode item in layoutItem.SelectNodes("Item"))
                                {
                                    id = item.Attributes["id"].Value;
                                    
                                    // no pagebreak if page has no data.
                                    if (!id.Equals("PageBreak") || !end_next)
                                    {
                                        id = item.Attributes["id"].Value;
                                        if (id.Contains("*"))
                                        {
                                            id = id.Replace("*", n.ToString());
                                        }
                                        height = HandleItem(docData, height, item, id);
                                    }
                                }
                            }
                        }
                        else
                        {
                            end = false;
                        }
                        n++;
                    }
                    // Reset so a later Repeater in the same layout numbers its rounds from 1
                    // again.
                    n = 1;
                }
                #endregion
                else
                {
                    // Items outside a Repeater are drawn once under their literal id, so they need
                    // an id attribute.
                    id = layoutItem.Attributes["id"].Value;
                    height = HandleItem(docData, height, layoutItem, id);
                }
            }
            AddReportHeader();
            AddReportFooter();
        }

        /// <summary>
        /// Draws one layout item at y = height and returns the next y. Data is matched by id and by
        /// element name (Table, Header or Text). A missing data node leaves y where it was, so
        /// the item is skipped.
        /// </summary>
        private double HandleItem(System.Xml.XmlDocument docData, double height, System.Xml.XmlNode item, string id)
        {
            // PageBreak
            if (id.Equals("PageBreak"))
            {
                // Later drawing goes on the new page, starting at the top of its body area.
                page_Cur = AddPageBreak();
                height = pageHeaderHeight;
                return height;
            }
            
            // Ids such as "PageHeader" or "PageHeader_2" only record the header for page_Cur and
            // return height unchanged, since AddReportHeader draws headers over the pages after
            // layout. A second header on the same page replaces the first, including its stored
            // layout.
            if (id.StartsWith("PageHeader"))
            {
                XmlNode showdata = GetNodeWithID(docData, id);
                if (showdata != null)
                {                    
                    if (PageHeaders.ContainsKey(page_Cur))
                    {
                        PageHeaders.Remove(page_Cur);
                        PageHeaders.Remove(page_Cur.iPageNo+"layout");
                    }
                    PageHeaders.Add(page_Cur, showdata);
                    if (!item.InnerXml.Equals(""))
                    {
                        // The layout node is stored under the key "<pageNo>layout" so that
                        // DrawPageHeader can find column settings for a header table. The earlier
                        // header's layout was removed with it above.
                        PageHeaders.Add(page_Cur.iPageNo+"layout", item);
                    }
                }
                return height;
            }

            System.Xml.XmlNode dataNode = GetNodeWithID(docData, id);
            if (dataNode == null) 
                return height;

            // Dispatch is by the data element's name, not by the layout item's type attribute. A
            // data node with any other name draws nothing and leaves height as it was.
            switch (dataNode.Name)
            {
                case "Table":
                    // Tells Tlm_NewContainer that the next container is this table's first, so it
                    // is fitted below the current y rather than moved to a new page.
                    firstTablePage = true;
                    // Row shading is on only when the attribute is exactly "true".
                    bool alternateRowColor = item.Attributes["alternateRowColor"] != null ? item.Attributes["alternateRowColor"].Value == "true" : false;
                    height = DrawTable(height, dataNode, item, alternateRowColor);
                    break;

                case "Header":
                    // Any of FontStyle, FontFamily or FontSize switches to GetFontProp, which
                    // starts from 10 mm; FontColor on its own does not. Otherwise headers use a 3
                    // mm bold version of the report's standard font.
                    if (item.Attributes["FontStyle"] != null || item.Attributes["FontFamily"] != null || item.Attributes["FontSize"] != null)
                    {
                        fp = GetFontProp(item);
                    }
                    else
                    {
                        fp = new Root.Reports.FontPropMM(fd, 3);
                        fp.bBold = true;
                    }
                    height = DrawString(dataNode.InnerText, page_Cur, rPosLeft, height);
                    break;

                case "Text":
                    if (item.Attributes["FontStyle"] != null || item.Attributes["FontFamily"] != null || item.Attributes["FontSize"] != null)
                    {
                        fp = GetFontProp(item);
                    }
                    else
                    {
                        // Plain text defaults to 2 mm black.
                        fp = new Root.Reports.FontPropMM(fd, 2);
                        fp.color = System.Drawing.Color.Black;
                    }
                    height = DrawString(dataNode.InnerText, page_Cur, rPosLeft, height);
                    break;
            }
            return height;
        }

        /// <summary>
        /// Searches the whole document for an element whose id attribute equals id. It returns the
        /// first match in document order, so the first of several elements sharing an id wins, or
        /// null when none matches.
        /// </summary>
        private System.Xml.XmlNode GetNodeWithID(System.Xml.XmlDocument document, string id)
        {
            System.Xml.XmlNodeList list = document.SelectNodes("//*[@id='"+id+"']");
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// Callers reset y to pageHeaderHeight themselves after calling this.
        /// </summary>
        private Root.Reports.Page AddPageBreak()
        {
            return new Root.Reports.Page(this);
        }

        /// <summary>
        /// Draws text from (rX, rY), wrapped to the width left up to rPosRight, and returns the y
        /// below the last line. For rX 20 the wrap width is 195 - 20 = 175 mm.
        /// </summary>
        private double DrawString( string sText, Root.Reports.Page page, double rX, double rY)
        {              
            double width = rPosRight - rX;
            
            // Works from a fitted copy of the current font for this text and width. Colour and
            // bold are copied onto it so the drawn text carries the caller's style.
            Root.Reports.FontProp fp_Fit = fp.fontProp_GetBestFitMM(sText, width, 40, 2);
            fp_Fit.color = fp.color;
            fp_Fit.bBold = fp.bBold;
           
            int n = 0;
            while( n <= sText.Length)
            {
                // Här kan vi bryta av delar som inte ska rymmas och skriva ut rest i nästa rad.
                string sTextCur = fp_Fit.sGetTextLine( sText, Root.Reports.RT.rPointFromMM( width), ref n, Root.Reports.TextSplitMode.SplitCharByChar);

                // sGetTextLine returns the next piece that fits the width in points, split
                // character by character, and moves n forward; the loop ends once n passes the
                // text length.
                page.AddMM( rX, rY, new Root.Reports.RepString( fp_Fit, sTextCur));
                rY += fp_Fit.rLineFeedMM;

                // Once y passes 268 mm (278 minus the 10 mm footer), further lines go on a new
                // page starting at y 30. Only the local page changes here, so the remaining lines
                // of this string land on that new page.
                if (rY > rPosBottom - pageFooterHeight)
                {
                    page = AddPageBreak();
                    rY = pageHeaderHeight;
                }
                                
            }
            return rY;
        }

        /// <summary>
        /// Runs after all body content, so every page gets its header frame and header content,
        /// including pages added by wrapping or table overflow.
        /// </summary>
        private void AddReportHeader()
        {
            // Add headers on all pages already created
            foreach (Root.Reports.Page p in this.enum_Page)
            {
                DrawPageHeader(p);
            }
        }

        /// <summary>
        /// Draws a header table into a list layout on page at y height. Columns are matched by
        /// position between the layout's Column nodes and the data's Header/Column entries. Returns
        /// the y after the table plus a 10 mm gap, measured from pageHeaderHeight rather than from
        /// height.
        /// </summary>
        private double DrawTableHeader(double height, System.Xml.XmlNode dataNode, System.Xml.XmlNode layoutNode, Root.Reports.Page page)
        {
            System.Collections.Hashtable fonts = new System.Collections.Hashtable();
            
            Root.Reports.ListLayoutManager lm = new Root.Reports.ListLayoutManager(this);
            lm.container_CreateMM(page, rPosLeft, height);
                        
            System.Xml.XmlNodeList columns = layoutNode != null ? layoutNode.SelectNodes("Column") : null;
            System.Xml.XmlNode column;

            int n = 0;
            double width = 0;
            double totalWidth = 0;
            double pageWidth = rPosRight - rPosLeft;
            string w;
            foreach (var o in dataNode.SelectNodes("Header/Column"))
            {
                // Columns are only created while both lists still have an entry at index n, so
                // extra data header columns get no column.
                if (columns != null && columns.Count > n)
                {
                    column = columns[n];
                    if (column.Attributes["Width"] != null)
                    {
                        if (column.Attributes["Width"].Value.Contains("%"))
                        {
                            w = column.Attributes["Width"].Value;
                            // A percentage is of the 175 mm content width, so "25%" gives 175 * 25
                            // / 100 = 43.75 mm. A bare number is millimetres, parsed with
                            // XmlConvert so '.' is the decimal point whatever the culture.
                            width = pageWidth * System.Xml.XmlConvert.ToDouble(w.Substring(0, w.Length - 1)) / 100;
                        }
                        else
                        {
                            width = System.Xml.XmlConvert.ToDouble(column.Attributes["Width"].Value);
                        }
                    }
                    else
                    {
                        width = pageWidth / columns.Count;
                    }
                    totalWidth += width;

                    // Only columns with a font attribute get their own font, stored by index; the
                    // rest fall back to fp_Small when cells are added.
                    if (column.Attributes["FontStyle"] != null || column.Attributes["FontFamily"] != null || column.Attributes["FontSize"] != null)
                    {
                        Root.Reports.FontProp fontProp = GetFontProp(column);
                        fonts[n] = fontProp;
                    }

                    new Root.Reports.TlmColumnMM(lm, width);
                    n++;

                }
            }
            
            // No layout defined, set width for the number of columns and let the report framework calculate
            if (layoutNode == null)
            {
                width = pageWidth / dataNode.SelectNodes("Row").Count;
                new Root.Reports.TlmColumnMM(lm, width);
                n++;
            }
            
            // Check so the columns doesnt stretch outside the pagesize.

            if (totalWidth > pageWidth )
                throw new Exception(string.Format("Total width of columns must be less than pagewidth ({0})", pageWidth));
            #region Rows
            
            foreach (System.Xml.XmlNode row in dataNode.SelectNodes("Row"))
            {
                
                // Each data row's Column elements fill the cells left to right. Align on the
                // layout column at the same index sets horizontal alignment: center gives 0.5,
                // right gives 1, and any other value keeps the default.
                lm.NewRow();
                System.Xml.XmlNodeList columnElements = row.SelectNodes("Column");
                for (int i = 0; i < columnElements.Count; i++)
                {
                    try
                    {
                        // Add columnLayoutProperties to TextObject, override column properties
                        if (columns != null)
                        {
                            column = columns[i];
                            if (column.Attributes["Align"] != null)
                            {
                                if (column.Attributes["Align"].Value.ToLower().Equals("center"))
                                {
                                    (lm.tlmRow_Cur.aTlmCell[i] as TlmCellDef).rAlignH = 0.5;
                                }

                                else if (column.Attributes["Align"].Value.ToLower().Equals("right"))
                                {
                                    (lm.tlmRow_Cur.aTlmCell[i] as TlmCellDef).rAlignH = 1;
                                }

                            }
                        }

                        XmlNode data = columnElements[i];

                        if (fonts.ContainsKey(i))
                        {
                            lm.Add(i, new Root.Reports.RepString((fonts[i] as Root.Reports.FontProp), data.InnerText));
                        }
                        else
                        {
                            lm.Add(i, new Root.Reports.RepString(fp_Small, data.InnerText));
                        }

                    }
                    catch (Root.Reports.ReportException ex)
                    {
                        // Library errors while placing a cell are rethrown as LayoutException with
                        // the original kept inside.
                        throw new LayoutException("Antal kolumner i data och layoutfil stämmer inte överrens.", ex);
                    }

                }
            }
            #endregion //Rows
            
            fonts.Clear();

            // Reads the list's current y before Close. For example, a header table ending 12 mm
            // into its container returns 12 + 30 + 10 = 52.
            double rY = lm.rCurY_MM + pageHeaderHeight;
            lm.Close();

            return rY + 10;
        }

        /// <summary>
        /// Writes the same footer on every page at y 279.5, 1.5 mm below rPosBottom. It shows the
        /// current local time on the left, versionText centred at x 107.5 (the midpoint of 20 and
        /// 195) and the page number of the total on the right. It runs last so iPageCount counts
        /// every page.
        /// </summary>
        private void AddReportFooter()
        {
            double rY = rPosBottom + 1.5;
            double width = rPosRight - rPosLeft;
            foreach (Root.Reports.Page p in this.enum_Page)
            {
                p.AddLT_MM(rPosLeft, rY, new Root.Reports.RepString(fp_Small, DateTime.Now.ToString("yyyy-MM-dd HH:mm")));
                p.AddCT_MM(rPosRight - width / 2, rY, new Root.Reports.RepString(fp_Small, versionText));
                p.AddRT_MM(rPosRight, rY, new Root.Reports.RepString(fp_Small, string.Format("Sida {0} av {1}", p.iPageNo, this.iPageCount)));
            }
        }

        /// <summary>
        /// Draws a frame across the content width at the top. The height 52 is passed as is, while
        /// the width is converted from millimetres. It then draws the header recorded for this
        /// page, or else the one last seen on an earlier page. Elements follow the order of the
        /// header data node's children, starting at y 14 (rPosTop - 10), indented 1 mm. Tables use
        /// the stored layout for their columns, and a page before any recorded header gets only the
        /// frame.
        /// </summary>
        private void DrawPageHeader(Root.Reports.Page page)
        {
            double width = rPosRight - rPosLeft;
            page.AddMM(rPosLeft, rPosTop + 4, new Root.Reports.RepRect(new Root.Reports.PenPropMM(this, 0.2, System.Drawing.Color.Black), RT.rPointFromMM(width), 52));

            if (PageHeaders.ContainsKey(page))
            {
                cur_Header = PageHeaders[page] as System.Xml.XmlNode;
                cur_HeaderLayout = PageHeaders[page.iPageNo+"layout"] as System.Xml.XmlNode;
            }
            
            if (cur_Header == null)
                return;

            double rY = rPosTop - 10;
            foreach (System.Xml.XmlNode headerItem in cur_Header)
            {
                switch (headerItem.Name)
                {
                    case "Table": rY = DrawTableHeader(rY, headerItem, cur_HeaderLayout, page); break;
                    case "Header": fp = new Root.Reports.FontPropMM(fd, 3);
                                   fp.bBold = true;
                                   rY = DrawString(headerItem.InnerText, page, rPosLeft+1, rY);
                                   break;
                    case "Text": fp = new Root.Reports.FontPropMM(fd, 2);
                                 fp.color = Color.Black;
                                 rY = DrawString(headerItem.InnerText, page, rPosLeft + 1, rY);
                                 break;
                }                
            }
        }

        /// <summary>
        /// Builds a font from a layout node's Font attributes, starting at 10 mm. A missing or
        /// empty FontFamily uses a Helvetica definition. If creating the named definition throws,
        /// the report's standard font fd is used instead.
        /// </summary>
        private Root.Reports.FontProp GetFontProp(System.Xml.XmlNode layoutColumn)
        {
            Root.Reports.FontProp resultProp;
            // Create Fontfamily
            if (layoutColumn.Attributes["FontFamily"] != null && !layoutColumn.Attributes["FontFamily"].Value.Equals(""))
            {
                try
                {
                    resultProp =
                        new Root.Reports.FontPropMM(
                            new Root.Reports.FontDef(this, layoutColumn.Attributes["FontFamily"].Value), 10);

                }
                catch
                {
                    resultProp = new Root.Reports.FontPropMM(fd, 10);
                }
            }
            else
            {   // default font
                try
                {
                    resultProp =
                        new Root.Reports.FontPropMM(
                            new Root.Reports.FontDef(this, "Helvetica"), 10);

                }
                catch
                {
                    resultProp = new Root.Reports.FontPropMM(fd, 10);
                }
            }

            // Set fontSize
            if (layoutColumn.Attributes["FontSize"] != null && !layoutColumn.Attributes["FontSize"].Value.Equals(""))
            {
                // XmlConvert parses "2.5" the same in any culture, and a value that is not a
                // number throws.
                resultProp.rSizeMM =
                    System.Xml.XmlConvert.ToDouble(layoutColumn.Attributes["FontSize"].Value);

            }

            // Set color
            if (layoutColumn.Attributes["FontColor"] != null && !layoutColumn.Attributes["FontColor"].Value.Equals(""))
            {
                // Color.FromName takes known colour names such as "Red"; an unknown name gives a
                // colour whose ARGB value is 0.
                resultProp.color = Color.FromName(layoutColumn.Attributes["FontColor"].Value);
            }

            // Set style
            if (layoutColumn.Attributes["FontStyle"] != null && !layoutColumn.Attributes["FontStyle"].Value.Equals(""))
            {
                // Style words are found as case-insensitive substrings, so "Bold Italic" sets both
                // flags.
                if (layoutColumn.Attributes["FontStyle"].Value.ToLower().Contains("bold"))
                {
                    resultProp.bBold = true;
                }
                if (layoutColumn.Attributes["FontStyle"].Value.ToLower().Contains("italic"))
                {
                    resultProp.bItalic = true;
                }
                if (layoutColumn.Attributes["FontStyle"].Value.ToLower().Contains("underline"))
                {
                    resultProp.bUnderline = true;
                }
            }

            return resultProp;



        }


        private double DrawTable(double yOffset, System.Xml.XmlNode tableNode, bool alternateRowColor)
        {
            DrawTable(yOffset, tableNode, null, alternateRowColor);
            return 0;
        }


        private double DrawTable(double yOffset, System.Xml.XmlNode tableNode, System.Xml.XmlNode layoutNode, bool alternateRowColor)
        {
            return DrawTable(yOffset, tableNode, layoutNode, null, alternateRowColor);
        }


        /// <summary>
        /// Lays a data table out through a TableLayoutManager whose containers are placed by
        /// Tlm_NewContainer from yOffset on. It returns the y below the table plus 5 mm. Column
        /// headers come from the data's Header/Column, and widths and fonts from the layout's
        /// Column nodes by index, following the same rules as DrawTableHeader.
        /// </summary>
        private double DrawTable(double yOffset, System.Xml.XmlNode tableNode, System.Xml.XmlNode layoutNode, Root.Reports.Page page, bool alternateRowColor)
        {
            // These fields tell the event handler where this table starts.
            tableYOffset = yOffset;
            startTable = page == null ? page_Cur.iPageNo : page.iPageNo;

            int endPage = 0;           

            Root.Reports.FontProp fontDefaultProp =
                new Root.Reports.FontPropMM(fd, 1.9);

            // This local fp (1.9 mm) is the cell font here and hides the field that DrawString
            // uses.
            Root.Reports.FontProp fp = new Root.Reports.FontPropMM(fd, 1.9);

            Root.Reports.TableLayoutManager lm;
            using (lm = new Root.Reports.TableLayoutManager(fontDefaultProp))
            {
                // Each container may be up to 278 - 24 - 30 = 224 mm high; Tlm_NewContainer
                // shrinks the first one to what is left on the page.
                lm.rContainerHeightMM = rPosBottom - rPosTop - pageHeaderHeight;

                lm.tlmCellDef_Header.rAlignV = 0.5;
                lm.tlmCellDef_Header.rAlignH = 0.5;
                lm.tlmCellDef_Default.penProp_LineBottom = new Root.Reports.PenProp(this, 0.05, System.Drawing.Color.LightGray);
                lm.tlmHeightMode = Root.Reports.TlmHeightMode.AlwaysSameHeight;
                lm.tlmCellDef_Default.tlmTextMode = Root.Reports.TlmTextMode.DefaultSameHeight;
                lm.tlmCellDef_Default.rAlignV = 0.5;
                // The handler decides the page and y of every container the manager creates.
                lm.eNewContainer += new Root.Reports.TlmBase.NewContainerEventHandler(Tlm_NewContainer);


                int n = 0;
                double width = 0;
                double totalWidth = 0;
                double pageWidth = rPosRight - rPosLeft;
                string w;
                System.Xml.XmlNodeList columns = layoutNode != null ? layoutNode.SelectNodes("Column") : null;
                System.Xml.XmlNode column;
                System.Collections.Hashtable columnFonts = new System.Collections.Hashtable();
                #region Create Columns

                foreach (System.Xml.XmlNode columnNode in tableNode.SelectNodes("Header/Column"))
                {
                    if (columns != null && columns.Count > n)
                    {
                        column = columns[n];
                        if (column.Attributes["Width"] != null)
                        {
                            if (column.Attributes["Width"].Value.Contains("%"))
                            {
                                w = column.Attributes["Width"].Value;
                                width = pageWidth * System.Xml.XmlConvert.ToDouble(w.Substring(0, w.Length - 1)) / 100;
                            }
                            else
                            {
                                width = System.Xml.XmlConvert.ToDouble(column.Attributes["Width"].Value);
                            }
                        }
                        else
                        {
                            width = pageWidth / columns.Count;
                        }
                        totalWidth += width;                        

                        if (column.Attributes["FontStyle"] != null || column.Attributes["FontFamily"] != null || column.Attributes["FontSize"] != null)
                        {
                            Root.Reports.FontProp fontProp = GetFontProp(column);
                            columnFonts[n] = fontProp;
                        }

                        new Root.Reports.TlmColumnMM(lm, columnNode.InnerText, width);
                        n++;                        
                    }
                }

                // No layout defined, set width for the number of columns and let the report framework calculate
                if (layoutNode == null)
                {
                    width = pageWidth / tableNode.SelectNodes("Row").Count;
                    new Root.Reports.TlmColumnMM(lm, "", width);
                    n++;
                }


                // Check so the columns doesnt stretch outside the pagesize.

                if (totalWidth > pageWidth)
                    throw new Exception(string.Format("Total width of columns must be less than pagewidth ({0})", pageWidth));
                #endregion //Create Columns
                
                #region Rows
                // Page number before rows are added; compared with page_Cur afterwards to tell
                // whether the table ran onto later pages.
                endPage = page == null ? page_Cur.iPageNo : page.iPageNo;
                int rowCount = 0;
                System.Drawing.Color backColor;
                double headerWidth;
                foreach (System.Xml.XmlNode row in tableNode.SelectNodes("Row"))
                {
                    lm.NewRow();
                    backColor = System.Drawing.Color.Transparent;
                    // rowCount starts at 0, so the 1st, 3rd, 5th rows are shaded grey (240, 240,
                    // 240) and the others stay transparent.
                    if (alternateRowColor && rowCount % 2 == 0)
                    {
                        backColor = System.Drawing.Color.FromArgb(240, 240, 240);
                    }
                    rowCount++;

                    System.Xml.XmlNodeList columnElements = row.SelectNodes("Column");
                    for (int i = 0; i < columnElements.Count; i++)
                    {
                        try
                        {
                            (lm.tlmRow_Cur.aTlmCell[i] as TlmCellDef).rAlignV = 0;
                            (lm.tlmRow_Cur.aTlmCell[i] as TlmCellDef).brushProp_Back = new BrushProp(this, backColor);// background color.
                            // Add columnLayoutProperties to TextObject, override column properties
                            if (columns != null)
                            {
                                column = columns[i];
                                if (column.Attributes["Align"] != null)
                                {
                                    if (column.Attributes["Align"].Value.ToLower().Equals("center"))
                                    {
                                        (lm.tlmRow_Cur.aTlmCell[i] as TlmCellDef).rAlignH = 0.5;
                                    }

                                    else if (column.Attributes["Align"].Value.ToLower().Equals("right"))
                                    {
                                        (lm.tlmRow_Cur.aTlmCell[i] as TlmCellDef).rAlignH = 1;
                                    }

                                }
                            }

                            XmlNode data = columnElements[i];
                            // A cell of the form "[bold,size=3,color=Red]text" styles just that
                            // cell. The prefix up to ']' is removed from the printed text. Size is
                            // in millimetres and may be fractional, e.g. "size=2.5".
                            if (data.InnerText.StartsWith("[") && data.InnerText.Contains("]"))
                            {
                                /// Handle styles 
                                string styles = data.InnerText.Substring(1, data.InnerText.IndexOf("]")-1);
                                // For example, "[bold,size=2.5]Total" gives styles "bold,size=2.5"
                                // and prints "Total" in bold at 2.5 mm. prop starts from the cell
                                // font's definition reset to plain black 1.9 mm, so only the
                                // listed styles apply.
                                string value = "";   
                                FontProp prop = new FontPropMM(fp.fontDef, fp.rSizeMM);
                                ResetTextAttributes(prop);
                                string[] styleAttributes;

                                if (styles.Contains(","))
                                {
                                    styleAttributes = styles.Split(',');
                                }
                                else
                                {
                                    styleAttributes = new string[] { styles };
                                }

                                foreach (string attribute in styleAttributes)
                                {
                                    string style = attribute;

                                    // For a "key=value" part the value is the second '='-separated
                                    // piece; names not handled below are ignored.
                                    if (style.Contains("="))
                                    {
                                        value = attribute.Split('=')[1];
                                        style = attribute.Split('=')[0];
                                    }

                                    switch (style.ToLower())
                                    {
                                        case "bold": prop.bBold = true;
                                            break;
                                        case "italic": prop.bItalic = true;
                                            break;
                                        case "underline": prop.bUnderline = true;
                                            break;
                                        case "size":
                                            // An empty size such as "size=" is skipped, and
                                            // continue moves on to the next style part.
                                            if (string.IsNullOrEmpty(value))
                                                continue;
                                            prop.rSizeMM = System.Xml.XmlConvert.ToDouble(value);
                                            break;
                                        case "color":
                                            if (!string.IsNullOrEmpty(value))
                                            {
                                                prop.color = Color.FromName(value);
                                            }
                                            break;
                                    }
                                }

                                // The printed text drops everything up to and including the first
                                // ']'.
                                lm.Add(i, new Root.Reports.RepString(prop, data.InnerText.Remove(0, data.InnerText.IndexOf("]")+1)));

                            }
                            else if (columnFonts.ContainsKey(i))
                            {
                                lm.Add(i, new Root.Reports.RepString((columnFonts[i] as Root.Reports.FontProp), data.InnerText));
                            }
                            else
                            {
                                lm.Add(i, new Root.Reports.RepString(fp, data.InnerText));
                            }

                            
                        }
                        catch (Root.Reports.ReportException ex)
                        {
                            throw new LayoutException("Antal kolumner i data och layoutfil stämmer inte överrens.", ex);
                        }
                    }
                }

                
                columnFonts.Clear();
                 

                #endregion //Rows                

                headerWidth = lm.rWidth;                
            }

            // If the table ended on the page where it began, its end is measured from yOffset;
            // otherwise the last container was placed at pageHeaderHeight on a new page, so that
            // is the base. Example: a table at yOffset 60 whose rows end 40 mm into the container
            // returns 60 + 40 + 5 = 105.
            if (endPage == page_Cur.iPageNo || (page != null && page.iPageNo == endPage))
            {
                double newyoffset = lm.rCurY_MM + yOffset;
                lm.Close();
                return newyoffset + 5;
            }

            double setnewyoffset  = lm.rCurY_MM + pageHeaderHeight;
            lm.Close();
            return setnewyoffset + 5;
        }

        /// <summary>
        /// Returns a font to plain black 1.9 mm, the base for inline cell styles.
        /// </summary>
        private void ResetTextAttributes(FontProp prop)
        {
            prop.bBold = false;
            prop.bItalic = false;
            prop.bUnderline = false;
            prop.color = Color.Black;
            prop.rSizeMM = 1.9;
        }

        /// <summary>
        /// Places each container the table manager creates. A table's first container loses the
        /// space used above it: with tableYOffset 100 it loses 100 - 30 - 10 = 60 mm, so 224
        /// becomes 164. If under 10 mm would remain, as with tableYOffset 280, a new page is
        /// started and the full height restored. Every later container goes on a new page at y 30.
        /// </summary>
        public void Tlm_NewContainer(object oSender, Root.Reports.TlmBase.NewContainerEventArgs ea)
        {                       
                        
            double rY = ea.container.rHeightMM;            
            if (this.firstTablePage)
            {
                ea.container.rHeightMM = ea.container.rHeightMM - (this.tableYOffset - this.pageHeaderHeight - this.pageFooterHeight);
                if (ea.container.rHeightMM < this.pageFooterHeight)
                {
                    page_Cur = new Root.Reports.Page(this);
                    this.tableYOffset = this.pageHeaderHeight;
                    ea.container.rHeightMM = rY;
                }
            }
            else
            {
                page_Cur = new Root.Reports.Page(this);
                this.tableYOffset = this.pageHeaderHeight;
            }

            // Containers go onto page_Cur at x 20, whichever page was passed to DrawTable.
            page_Cur.AddMM(this.rPosLeft, this.tableYOffset, ea.container);
            this.firstTablePage = false;
        }

        /// <summary>
        /// Builds the pages first when there is no current page yet, then lets the report's
        /// formatter write them to output.
        /// </summary>
        public void Save(System.IO.Stream output)
        {
            if (page_Cur == null)
                this.Create();

            formatter.Create(this, output);
        }     

 

    }
}
