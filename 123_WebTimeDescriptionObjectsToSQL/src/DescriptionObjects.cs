/*
 * Converts an XML file of description license objects into a SQL script of stored-procedure calls,
 * written to a file or to the console. XmlDescriptionToSQL loads the file and finds every
 * DescriptionLicenseObject element. RecurseXmlNodes walks each element's subtree, filling the
 * object and parameter fields, and emits EXEC lines into a string buffer through StoreString as
 * each element closes. The buffer opens with a date comment, BEGIN TRANSACTION and a clear call,
 * and ends with COMMIT or ROLLBACK; it is written out only once the whole walk has ended or
 * failed.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace WebTimeDescriptionObjectsToSQL
{
    /// <summary>
    /// Not reentrant: the parse fields and the output buffer are shared instance state, so each
    /// conversion must finish before the next one starts on the same instance.
    /// </summary>
    class DescriptionObjects
    {
        /// <summary>
        /// Ends every buffered line, and is the sequence that Description texts have replaced by a
        /// space.
        /// </summary>
        const string sCrLf = "\r\n";     // CrLf marker
        /// <summary>
        /// Set from a parameter's first attribute; it decides how DefaultValue is parsed and which
        /// sp_StoreDLOP form is exported.
        /// </summary>
        private enum eLicenstypes {Numtype, Enumtype};
        /// <summary>
        /// Keeps the message of the most recent failure; only Clear resets it, so after a later
        /// success it can still hold an old message.
        /// </summary>
        private String sErrMess = "";     // Memory for error mesage
        private String sStoreString = "";   // Memory for export string
        // Description licens object
        private XmlDocument doc;
        /// <summary>
        /// Object fields are filled at levels 1 and 2 of the walk; string values already have
        /// single quotes doubled.
        /// </summary>
        private string sName = "";
        private int iId;
        private string sDescription = "";
        private int iMajor;
        private int iMinor;
        private int iBuild;
        private int iRevision;

        // Description license parameter
        private eLicenstypes iLicensetype;
        /// <summary>
        /// Parameter fields are reset for each DescriptionLicenseParameter and exported when its
        /// subtree ends.
        /// </summary>
        private string sPName = "";
        private int iPId;
        private string sPDescription = "";
        /// <summary>
        /// Used only for numeric parameters; enum parameters keep their default in sDefaultValue.
        /// </summary>
        private int iDefaultValue;
        private int iMinValue;
        private int iMaxValue;

        private string sDefaultValue = "";
        private List<string> cDomainValues = new List<string>();

        // Retreive error messahe
        public String getErrorMessage()
        {
            return sErrMess;
        }

        // Load Xmldocument
        public Boolean LoadXmlDocument(XmlDocument xmldoc)
        {
            Boolean b = false;
            try
            {
                // Reuses the existing document if one is already loaded; the new content replaces
                // the old.
                if (doc == null)
                {
                    doc = new XmlDocument();
                    // With no resolver, external resources such as DTDs or entities referenced by
                    // the XML are not fetched.
                    doc.XmlResolver = null;
                }
                // Reparsing OuterXml gives a separate copy, so later changes to xmldoc do not
                // reach doc.
                doc.LoadXml(xmldoc.OuterXml);
                b = true;
            }
            catch (Exception e)
            {
                // On failure the method returns false and the reason is available from
                // getErrorMessage.
                sErrMess = e.Message;
            }
            return b;
        }
        // Load xml file in DOM
        public Boolean LoadXmlFile(String sFileName)
        {
            Boolean b = false;
            try
            {
                if (doc == null)
                {
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                }
                doc.Load(sFileName);
                b = true;
            }
            catch (Exception e)
            {
                sErrMess = e.Message;
            }
            return b;
        }

        // Store a line string in buffer for later dump to disk
        private void StoreString(String sCommand, Boolean bFirst)
        {
            // bFirst discards everything buffered so far, so a new script starts fresh; every call
            // appends CRLF after the command.
            if (bFirst)
            {
                sStoreString = sCommand;
            }
            else
            {
                sStoreString += sCommand;
            }
            sStoreString += sCrLf;
        }

        // Clear all Licens object parameter
        private void ClearLicenseObject()
        {
            // Called when each object's subtree is entered, so values from the previous object do
            // not leak into one that omits a field.
            sName = "";
            iId = 0;
            sDescription = "";
            iMajor = 0;
            iMinor = 0;
            iBuild = 0;
            iRevision = 0;
        }
        private void ClearLicenseParameter()
        {
            sPName = "";
            iPId = 0;
            sPDescription = "";
            iDefaultValue = 0;
            iMinValue = 0;
            iMaxValue = 0;
            sDefaultValue = "";
            // Emptying the list keeps one enum parameter's values from being exported with the
            // next one.
            cDomainValues.Clear();
        }

        // Clear all parameter
        public void Clear()
        {
            ClearLicenseObject();
            ClearLicenseParameter();
            sStoreString = "";
            sErrMess = "";
            // Drops the loaded document; a later LoadXml* call creates a new one.
            doc = null;
        }

        // Save Licens object into string buffer for later dump
        private void ExportLicenseObject()
        {
            String sSQLExport = "EXEC dbo.sp_StoreDLO @Name='" + sName +
                                "', @LicenseId=" + iId.ToString() + 
                                ", @Major=" + iMajor.ToString() +
                                ", @Minor=" + iMinor.ToString() +
                                ", @Build=" + iBuild.ToString() +
                                ", @Revision=" + iRevision.ToString() +
                                ", @Description='" + sDescription + "'";
            StoreString(sSQLExport, false);
        }

        // Save Licens parameter into string buffer for later dump
        private void ExportLicenseParameter()
        {
            String sOut1 = "";
            // An enum parameter with no domain values gets no sp_StoreDomainValues line, but still
            // gets its sp_StoreDLOP line below.
            if (iLicensetype==eLicenstypes.Enumtype && cDomainValues.Count>0)
            {
                sOut1 = "EXEC dbo.sp_StoreDomainValues @LicenseId=" + iId.ToString() +
                                         ", @ParameterId=" + iPId.ToString();
                String sOut2;
                for (int i = 0; i <= cDomainValues.Count - 1; i++) // Loop through List with for
                {
                    sOut2 = cDomainValues[i];
                    // Each value gets its own line with doubled quotes; values "x" and "O'Neil"
                    // give ", @value1='x'" and ", @value2='O''Neil'" on the lines after the
                    // ParameterId.
                    sOut1 = sOut1 + ", @value" + (i + 1).ToString() + "='" + sOut2.Replace("'","''") + "'" + sCrLf;
                }
                StoreString(sOut1, false);
            }

            if (iLicensetype==eLicenstypes.Enumtype)
            {
                // Enum parameters pass the default as text through @SDefaultValue and send no min
                // or max.
                sOut1 = "EXEC dbo.sp_StoreDLOP @Name='" + sPName +
                                  "', @LicenseId=" + iId.ToString() +
                                  ", @ParameterId=" + iPId.ToString() +
                                  ", @SDefaultValue='" + sDefaultValue +
                                  "', @Description='" + sPDescription  + "'";
            }
            else
            {
                // Numeric parameters pass default, min and max as integers, 0 for any element that
                // was absent.
                sOut1 = "EXEC dbo.sp_StoreDLOP @Name='" + sPName +
                                  "', @LicenseId=" + iId.ToString() +
                                  ", @ParameterId=" + iPId.ToString() +
                                  ", @DefaultValue=" + iDefaultValue.ToString() +
                                  ", @MinValue=" + iMinValue.ToString() +
                                  ", @MaxValue=" + iMaxValue.ToString() +
                                  ", @Description='" + sPDescription + "'";
            }
            StoreString(sOut1, false);
        }

        /// <summary>
        /// Adds the InnerText of every child except whitespace nodes, which appear because the
        /// document is loaded with PreserveWhitespace.
        /// </summary>
        private void SaveDomainValues(XmlNodeList nodes)
        {
            foreach (XmlNode n in nodes)
            {
                if (String.Compare(n.Name, "#whitespace") != 0)
                {
                    cDomainValues.Add(n.InnerText);
                }
            }
        }

        // Iterate document nodes for relevant information
        private void RecurseXmlNodes(XmlNodeList nodes, int Level, string Path, XmlAttributeCollection nAttributes)
        {
            // Clear variables at xml node levels
            if (Level == 1 && String.Compare(Path, "/DescriptionLicenseObject") == 0)
            {
                // Level counts depth under the matched elements: 0 for the
                // DescriptionLicenseObject list, 1 for an object's children, 2 for children of its
                // containers (version fields or ParameterList), 3 for a parameter's children;
                // fields are reset on entering a level and exported after its loop.
                ClearLicenseObject();
            }
            if (Level == 3 && String.Compare(Path, "/DescriptionLicenseObject/ParameterList/DescriptionLicenseParameter") == 0)
            {
                // Clears the previous parameter before its type is chosen, so its children are
                // read under the new type.
                ClearLicenseParameter();
                if (nAttributes.Count > 0)
                {
                    // Only the first attribute is examined, whatever its name; any value other
                    // than the two type names stops the walk with an exception.
                    switch (nAttributes.Item(0).Value)
                    {
                        case "DescriptionLicenseParameterNum":
                            iLicensetype = eLicenstypes.Numtype; break;
                        case "DescriptionLicenseParameterEnum":
                            iLicensetype = eLicenstypes.Enumtype; break;
                        default:
                            throw new InvalidOperationException("Invalid DescriptionLicenseParamater aatribute: '" + nAttributes.Item(0).Value + "' at level 3");
                    }
                }
                else
                {
                    // A parameter without attributes is treated as numeric.
                    iLicensetype = eLicenstypes.Numtype;
                }
            }

            foreach (XmlNode node in nodes)
            {
                // Elements holding exactly one text node are leaf values; an empty element has no
                // children and just recurses into nothing.
                if (node.ChildNodes.Count == 1 && node.FirstChild.NodeType == XmlNodeType.Text)
                {
                    // Fill variables with level 1 values
                    if (Level == 1)
                    {
                        switch (node.Name)
                        {
                            // Quotes are doubled here because the value is placed inside a quoted
                            // SQL literal on export.
                            case "Name": sName = node.FirstChild.Value.Replace("'","''"); break;
                            // Convert.ToInt32 throws on non-numeric or out-of-range text; the
                            // exception ends the walk and becomes the error message.
                            case "LicenseId": iId = Convert.ToInt32(node.FirstChild.Value); break;
                            case "Description": sDescription = node.FirstChild.Value.Replace("'", "''").Replace(sCrLf," "); break;
                            default:
                                throw new InvalidOperationException("Invalid node name: '" + node.Name + "' at level 1");
                        }
                    }
                    // Fill variables with level 2 values
                    else if (Level == 2)
                    {
                        // Level-2 names are checked regardless of parent, so a text element other
                        // than Major, Minor, Build or Revision directly under ParameterList also
                        // throws.
                        switch (node.Name)
                        {
                            case "Major": iMajor = Convert.ToInt32(node.FirstChild.Value); break;
                            case "Minor": iMinor = Convert.ToInt32(node.FirstChild.Value); break;
                            case "Build": iBuild = Convert.ToInt32(node.FirstChild.Value); break;
                            case "Revision": iRevision = Convert.ToInt32(node.FirstChild.Value); break;
                            default:
                                throw new InvalidOperationException("Invalid node name: '" + node.Name + "' at level 2");
                        }
                    }
                    // Fill variables with level 3 values
                    else if (Level == 3)
                    {
                        switch (node.Name)
                        {
                            case "Name": sPName = node.FirstChild.Value.Replace("'", "''"); break;
                            case "ParameterId": iPId = Convert.ToInt32(node.FirstChild.Value); break;
                            case "Description": sPDescription = node.FirstChild.Value.Replace("'", "''").Replace(sCrLf," "); break;
                            case "DefaultValue":
                                // Relies on the type attribute having been read when the parameter
                                // was entered, which happens before its children are visited.
                                if (iLicensetype == eLicenstypes.Numtype)
                                {
                                    iDefaultValue = Convert.ToInt32(node.FirstChild.Value);
                                }
                                if (iLicensetype == eLicenstypes.Enumtype)
                                {
                                    sDefaultValue = node.FirstChild.Value.Replace("'", "''");
                                }
                                break;
                            case "MinValue": iMinValue = Convert.ToInt32(node.FirstChild.Value); break;
                            case "MaxValue": iMaxValue = Convert.ToInt32(node.FirstChild.Value); break;
                            default:
                                throw new InvalidOperationException("Invalid node name: '" + node.Name + "' at level 3");
                        }
                    }
                    else
                    {
                        // Reached for text-only elements at level 0 or deeper than 3.
                        throw new InvalidOperationException("Invalid node level: " + Level.ToString());
                    }
                }
                // Get enumeration domain values
                else if (String.Compare(Path + "/" + node.Name, "/DescriptionLicenseObject/ParameterList/DescriptionLicenseParameter/DomainValues") == 0)
                {
                    // DomainValues is matched by full path, so its children are collected rather
                    // than treated as fields or recursed into.
                    SaveDomainValues(node.ChildNodes);
                }
                // Recurse deeper for more complicated nodes (nodes with text value must be filtered out first, see above)
                else if (node.NodeType == XmlNodeType.Element)
                {
                    // The path grows by element name; the child's attributes are passed so level 3
                    // can read the parameter type.
                    RecurseXmlNodes(node.ChildNodes, Level + 1, Path + "/" + node.Name, node.Attributes);
                }
                else if (node.NodeType == XmlNodeType.Whitespace)
                {
                }
                else
                {
                    // Comments, CDATA and other node kinds are rejected, which aborts the whole
                    // conversion.
                    throw new InvalidOperationException("Invalid node type: '" + node.NodeType.ToString() + "'");
                }
            }
            if (Level == 1 && String.Compare(Path, "/DescriptionLicenseObject") == 0)
            {
                // Runs after all children, so an object's parameter lines appear in the buffer
                // before its own sp_StoreDLO line.
                ExportLicenseObject();
            }
            if (Level == 3 && String.Compare(Path, "/DescriptionLicenseObject/ParameterList/DescriptionLicenseParameter") == 0)
            {
                // Uses iId from the enclosing object, so LicenseId must come before ParameterList
                // in the XML; otherwise the parameter is exported with LicenseId 0.
                ExportLicenseParameter();
            }
        }
        // Save string buffer to disk
        private Boolean writeXmlToFile(String filename)
        {
            // Returns false and sets the error message if the file cannot be created or written.
            Boolean b = false;
            StreamWriter l_out = null;
            try
            {
                // false overwrites any existing file; Encoding.UTF8 puts a byte order mark at the
                // start.
                l_out = new StreamWriter(filename, false, Encoding.UTF8); //to use UTF-8 still need  Encoding here
                // WriteLine adds one more line break after the buffer's own trailing CRLF.
                l_out.WriteLine(sStoreString);
                l_out.Close();
                b = true;
            }
            catch (Exception e)
            {
                sErrMess = e.Message;
            }
            finally
            {
                if (l_out != null)
                {
                    l_out.Close();
                }
            }
            return b;
        }

        // Interface function - read Xml-document and save as sql-script
        public Boolean XmlDescriptionToSQL(String filename, String outfile, Boolean commit)
        {
            // The commit flag picks whether the script ends in COMMIT or ROLLBACK.
            return XmlDescriptionToSQL_internal(filename, null, true, outfile, commit);
        }
        public Boolean XmlDescriptionToSQL(String filename, String outfile)
        {
            // Without the flag the script ends in COMMIT.
            return XmlDescriptionToSQL_internal(filename, null, true, outfile, true);
        }

        // Internal function - read Xml-document and save as sql-script
        private Boolean XmlDescriptionToSQL_internal(String filename, XmlDocument xmldoc, Boolean preservewhitespace, String outfile, Boolean commit)
        {
            // Returns true only if loading, walking and writing all succeeded; a failed walk still
            // produces a script.
            Boolean b = false;
            Boolean err = false;
            XmlDocument xDoc = null;
            XmlNodeList nList = null;

            // filename filled? - Load file into XmlDocument, else - use provided XmlDocument
            if (String.Compare(filename, "") != 0)
            {
                try
                {
                    xDoc = new XmlDocument();
                    xDoc.XmlResolver = null;
                    // Whitespace nodes kept here are skipped by RecurseXmlNodes and
                    // SaveDomainValues.
                    xDoc.PreserveWhitespace = preservewhitespace;
                    xDoc.Load(filename);
                }
                catch (Exception e)
                {
                    sErrMess = e.Message;
                    err = true;
                }
            }
            else
            {
                try
                {
                    // Used when filename is empty; both public overloads pass null, so the call
                    // below then throws and is reported as an error.
                    xDoc = xmldoc;
                }
                catch (Exception e)
                {
                    sErrMess = e.Message;
                    err = true;
                }
            }
            if (!err)
            {
                // Get all DescriptionLicenseObject elements
                try
                {
                    // Returns every element with this name anywhere in the document, in document
                    // order.
                    nList = xDoc.GetElementsByTagName("DescriptionLicenseObject");
                }
                catch (Exception e)
                {
                    err = true;
                    sErrMess = e.Message;
                }
            }

            if (!err)
            {
                // Store time in string buffer
                StoreString("-- Date: " + DateTime.Now,true);
                // The date line before this one reset the buffer; the script then opens a
                // transaction and calls sp_ClearDLOP before any record.
                StoreString("BEGIN TRANSACTION", false);
                StoreString("EXEC dbo.sp_ClearDLOP", false);
                // Iterate DescriptionLicenseObject elements
                try
                {
                    // If the walk throws, records already exported stay in the buffer and the
                    // closing lines are still appended.
                    RecurseXmlNodes(nList,0,"",null);
                }
                catch (Exception e)
                {
                    err = true;
                    sErrMess = e.Message;
                }
                // The unused ending is kept as a SQL comment, so switching it later means editing
                // only the dash comment markers.
                if (commit==true)
                {
                    StoreString("--ROLLBACK", false);
                    StoreString("COMMIT", false);                 
                }
                else
                {
                    StoreString("ROLLBACK", false);
                    StoreString("--COMMIT", false);
                }
                // Records whether loading and the walk succeeded; writing the file is combined in
                // below.
                b = !err;

                // Write buffer to disk
                if (String.Compare(outfile, "") == 0)
                {
                    // An empty output file name prints the script instead, and the result then
                    // reflects only loading and the walk.
                    Console.WriteLine(sStoreString);
                }
                else
                {
                    // Either failure makes the result false; writing is attempted even if the walk
                    // failed.
                    b = writeXmlToFile(outfile) && b;
                }
            }
            return b;
        }
    }
}
