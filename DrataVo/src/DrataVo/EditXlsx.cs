/*
 * Rewrites Office documents so that particular XML elements are present, always working on a
 * temporary copy. EditDocTag.EditDocumentTag copies the input to a random temp file. For .xlsx and
 * .pptx it unzips the copy through FileCompressionService, lets EditXlsx or EditPptx patch the
 * extracted XML, rezips it and copies the result over the original; .rtf files are instead
 * rewritten line by line by EditRTF. EditXlsx adds a dimension element to a worksheet, moves
 * inline cell strings into the shared strings part (registering that part when it has to create
 * it) and then edits picture positions in the linked drawing. Every XML step in EditXlsx reads and
 * writes one shared _xmlDoc field, so each load replaces the document the previous step was using,
 * and the call order inside DoEditXLSX matters.
 */
using System;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using Ionic.Zip;

namespace DrataVo
{
    /// <summary>
    /// Holds the state for editing one extracted workbook. EditDocTag builds it with the extraction
    /// folder and the temp file path, then drives it through DoEditXLSX.
    /// </summary>
    public class EditXlsx
    {
        /// <summary>
        /// The single document that every load method fills and every edit method reads.
        /// MoveStrings points it at the shared strings for a while and restores the sheet in its
        /// finally block.
        /// </summary>
        private XmlDocument _xmlDoc = new XmlDocument();
        private FileCompressionService _FileCompression = new FileCompressionService();
        /// <summary>
        /// Root of the extracted package. Every part path is built by appending a
        /// backslash-separated relative path such as \xl\worksheets\ to it.
        /// </summary>
        private string _szUnCompPath = string.Empty;
        private string _szTempPath = string.Empty;
        /// <summary>
        /// Full path of the worksheet last loaded by LoadXLSXSheet; DoEditXLSX saves the edited
        /// sheet back here.
        /// </summary>
        private string _xmlSheetPath = string.Empty;
        /// <summary>
        /// Path last read by LoadSheetRels.
        /// </summary>
        private string _xmlSheetrels = string.Empty;
        /// <summary>
        /// Path last read by LoadXLSXDrawing; Drawing saves the edited drawing back to it.
        /// </summary>
        private string _xmlDrawing = string.Empty;
        private string _xmlSharedStrings = string.Empty;
        
        public EditXlsx(string szUnCompPath, string szTempPath)
        {
            _szTempPath = szTempPath;
            _szUnCompPath = szUnCompPath;
        }

        #region << Private Method >>
        ////////////////////////////////////////////////////////////////////
        //
        //  함      수 :  GetNsURI(out string strNs) 
        //  함수  설 명 : NamespaceURI를 얻는다.
        //
        // parameter : strNs => Url Nanespace value, Pass by Reference(Out)
        // 
        ////////////////////////////////////////////////////////////////////
        private void GetNsURI(out string strNs)
        {
            // Starts empty, so callers get an empty namespace when no worksheet root is found or
            // the lookup throws; MoveStrings then creates its new elements with that value.
            strNs = string.Empty;
            
            try
            {
                XmlElement RootElement = _xmlDoc.DocumentElement;
                // The leading slash makes the XPath absolute, so it is evaluated from the document
                // root whatever the context node is. With no namespace manager, the unprefixed
                // step matches only a worksheet root that is in no namespace.
                XmlNode node = RootElement.SelectSingleNode("/worksheet");
                if (node != null)
                {
                    strNs = node.NamespaceURI;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetNsURI");
            }
            
        }
        #endregion << Private Method >>


        /// <summary>
        /// Edits the worksheets under xl\worksheets of the extracted package. It loads a sheet
        /// file, adds its dimension, moves inline strings to the shared strings part, saves the
        /// sheet and then edits its drawing. Each step replaces or reads _xmlDoc, which is why they
        /// run in this order. Returns false when the folder has no sheet*.xml files, when loading
        /// fails or when an exception reaches the catch.
        /// </summary>
        public bool DoEditXLSX(string szFilePath)
        {
            bool bResult = false;
            string strPath = string.Empty;

            try
            {
                // With _szUnCompPath set to C:\Tmp\temp this yields C:\Tmp\temp\xl\worksheets\, so
                // the extraction root must not end in a backslash.
                strPath = string.Format("{0}{1}", _szUnCompPath, "\\xl\\worksheets\\");

                // The wildcard also matches names such as sheet10.xml. A missing folder makes
                // GetFiles throw, and the catch below turns that into false.
                string[] files = Directory.GetFiles(strPath, "sheet*.xml");

                if (files == null)
                {
                    bResult = false;
                    return bResult;
                }

                foreach (var fileName in files)
                {
                    if (bResult == false)
                    {
                        if (LoadXLSXSheet(fileName,_szUnCompPath) == false)
                        {
                            return false;
                        }

                        // SetSheetDimension returns false when the sheet already has a dimension
                        // element, so such a sheet skips the string move, the save and the drawing
                        // step.
                        bResult = SetSheetDimension();

                        if (bResult == true)
                        {
                            bResult = MoveStrings();

                            // MoveStrings has edited the sheet's cells and put the sheet document
                            // back into _xmlDoc, so this save writes the changed cells. The save
                            // runs whatever MoveStrings returned.
                            _xmlDoc.Save(_xmlSheetPath);
                        }

                        if (bResult == true)
                        {
                            // Runs after the save because Drawing first reads the drawing
                            // reference from the sheet and then replaces _xmlDoc with the sheet's
                            // relationships and drawing documents.
                            bResult = Drawing(fileName);
                        }

                        return true;
                    }
                }

                return bResult;
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DoEditXLSX()");
                return false;
            }
        }

        
        /// <summary>
        /// Loads one worksheet into _xmlDoc and records its path for the save in DoEditXLSX.
        /// </summary>
        private bool LoadXLSXSheet(string fileName, string szPath)
        {
            try
            {
                // Path.Combine returns its second argument unchanged when that argument is rooted,
                // so the full paths produced by Directory.GetFiles pass straight through; only a
                // bare file name gets the xl\worksheets folder put in front.
                string stFilePathName = Path.Combine(szPath + @"\xl\worksheets\", fileName);

                _xmlSheetPath = stFilePathName;

                _xmlDoc.Load(_xmlSheetPath);

                if(_xmlDoc == null)
                {
                    return false;
                }

                return true;
                
            }
            catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadXLSXSheet()");
                return false;
            }
        }

      
        /// <summary>
        /// Loads the existing xl\sharedStrings.xml of the package into _xmlDoc. MoveStrings calls
        /// it only after checking that the file exists; a parse failure is logged and returned as
        /// false.
        /// </summary>
        private bool Load(string szPath)
        {
            try
            {
                string stFilePathName = szPath + @"\xl\sharedStrings.xml";

                _xmlDoc.Load(stFilePathName);

                if(_xmlDoc != null)
                {
                    return true;
                }

                return false;
            }
            catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Load()");
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh, empty shared strings document when the package has none. It parses a
        /// minimal sst root and then swaps that root for an sst element created with strNS, so the
        /// root and the si elements MoveStrings later adds under it carry the same namespace URI.
        /// The target path is kept in _xmlSharedStrings for MoveStrings to save to; nothing is
        /// written to disk here.
        /// </summary>
        private bool LoadSharedStringsXml(string szPath, string strNS)
        {
            bool bRet = false;

            try
            {
                XmlNode node = null;
                XmlNode sNode = null;

                string stFilePathName = szPath + @"\xl\sharedStrings.xml";

                _xmlSharedStrings = stFilePathName;

                // LoadXml replaces whatever _xmlDoc held. In MoveStrings that is already a new
                // document, so the sheet document kept in sheetDoc is not affected.
                _xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><sst></sst>");

                if (_xmlDoc == null)
                {
                    return false;
                }

                node = _xmlDoc.SelectSingleNode("/sst");
                sNode = _xmlDoc.CreateNode(XmlNodeType.Element, "sst", strNS);
                

                if ((node != null) && (sNode != null))
                {
                    // The swap is needed because an element's namespace cannot be changed after it
                    // is created: the parsed root has no namespace, while the replacement carries
                    // strNS.
                    _xmlDoc.ReplaceChild(sNode, node);
                    bRet = true;
                }

                else
                {
                    return false;
                }
                              
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadXml()");
                return false;
            }

            return bRet;
        }

        

        /// <summary>
        /// Turns an inline-string cell into a shared-string cell. It sets the cell type to "s",
        /// removes the is child that held the text and appends a v child whose text is lCnt, the
        /// zero-based index of the si entry MoveStrings has just added. For example, lCnt 3 yields
        /// a cell with t="s" whose v holds 3. Errors are logged, and the cell keeps whatever steps
        /// had completed.
        /// </summary>
        private void DeleteTagIs(XmlNode Element, long lCnt, string strNs)
        {
            XmlNode node = null;
            
            try
            {
                Element.Attributes.GetNamedItem("t").Value = "s";

                node = Element.SelectNodes("is").Item(0);

                Element.RemoveChild(node);

                node = null;

                Element.AppendChild(Element.OwnerDocument.CreateNode(XmlNodeType.Element, "v", strNs));

                node = Element.SelectNodes("v").Item(0);

                if(node != null)
                {
                    node.InnerText = lCnt.ToString();

                    node = null;
                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DeleteTagIs()");
            }
        }

        /// <summary>
        /// Creates a new c element in the row's document, copies ElementC's attributes and child
        /// nodes into it and appends it at the end of ElementRow. MoveStrings calls this for each
        /// cell in turn and removes the original right afterwards, so the copy takes the original's
        /// place at the row's end. A null ElementC returns before anything is appended.
        /// </summary>
        private void TagCEndEdit(XmlNode ElementRow, XmlNode ElementC, string strNs)
        {
            try
            {
                XmlNode childNode = ElementRow.OwnerDocument.CreateNode(XmlNodeType.Element, "c", strNs);

                if (ElementC == null)
                {
                    return;
                }

                XmlNamedNodeMap AttrmMap = ElementC.Attributes;

                long lLen = AttrmMap.Count;

                for (int i = 0; i < lLen; i++)
                {
                    XmlNode AttrmNode = AttrmMap.Item(i);

                    XmlNode TmpChild = childNode;

                    string strName = AttrmNode.Name;

                    string strValue = AttrmNode.Value;

                    TmpChild.Attributes.GetNamedItem(strName).Value = strValue;

                    XmlNodeList childNodeList = ElementC.ChildNodes;

                    long lLen2 = 0;

                    if (childNodeList != null)
                    {
                        lLen2 = childNodeList.Count;
                    }

                    for (int j = 0; j < lLen2; j++)
                    {
                        TmpChild.AppendChild(childNodeList.Item(j));
                    }
                }

                ElementRow.AppendChild(childNode);
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "TagCEndEdit()");
            }
        }


        /// <summary>
        /// Makes [Content_Types].xml declare the shared strings part. It scans the Override
        /// elements for the PartName /xl/sharedStrings.xml and adds an Override with the shared
        /// strings content type only when none matches, saving the file only in that case. Returns
        /// true when the entry already exists or was added, and false when the Types root is
        /// missing or loading fails. MoveStrings passes the extraction folder here.
        /// </summary>
        private bool EditContentType(string szTempPath)
        {
            bool bRst = false;
            
            try
            {
                string szContentPath = szTempPath + @"\[Content_Types].xml";

                string addSharedXmlPath = szContentPath;
                _xmlDoc.Load(addSharedXmlPath);

                if(_xmlDoc != null)
                {
                    XmlNode tmpElement = _xmlDoc.SelectSingleNode("/Types");

                    if(tmpElement == null)
                    {
                        return bRst; 
                    }

                    // The new Override is created in the root's namespace, so it is written like
                    // its sibling Override elements instead of with an empty xmlns.
                    string namespaceRoot = tmpElement.NamespaceURI;

                    // GetElementsByTagName matches by qualified name, so in a file whose elements
                    // are unprefixed it returns every Override element in document order.
                    XmlNodeList elementsXml = _xmlDoc.GetElementsByTagName("Override");

                    if(elementsXml == null)
                    {
                        return bRst;
                    }

                    long lCnt = 0;
                    lCnt = elementsXml.Count;

                    bool bBool = false;

                    for (int i = 0; i < lCnt; i++)
                    {
                        XmlNode ChildNode = elementsXml.Item(i);

                        var value = ChildNode.Attributes.GetNamedItem("PartName").Value;

                        // Equals is exact and case-sensitive, so a PartName written any other way
                        // counts as absent and another entry is added.
                        if (value.Equals("/xl/sharedStrings.xml"))
                        {
                            bBool = true;
                            break;
                        }
                    }

                    if (!bBool)
                    {
                        XmlNode ChildNode = _xmlDoc.CreateNode(XmlNodeType.Element, "Override", namespaceRoot);

                        if (ChildNode == null)
                        {
                            return false;
                        }

                        tmpElement.AppendChild(ChildNode);

                        ChildNode.Attributes.GetNamedItem("PartName").Value = "/xl/sharedStrings.xml";
                        ChildNode.Attributes.GetNamedItem("ContentType").Value = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";

                        _xmlDoc.Save(addSharedXmlPath);
                    }

                    bRst = true;
                }

                else
                {
                    return bRst;
                }
            }

            catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "EditContentType()");
                return bRst;
            }

            return bRst;
        }

        /// <summary>
        /// Appends a Relationship from the workbook to sharedStrings.xml in
        /// xl\_rels\workbook.xml.rels, creating it in the root's namespace, then saves the file.
        /// Returns false without changing anything when the rels file or its Relationships root is
        /// missing. MoveStrings calls it only when it created the shared strings part itself.
        /// </summary>
        private bool EditBookRels(string szTempPath, string varNsR)
        {
            bool bRet = false;

            XmlNode RootElement = null;
            XmlNode tmpElement = null;

            try
            {
                string szRels = szTempPath + @"\xl\_rels\workbook.xml.rels";

                string relsXmlPath = szRels;

                if (File.Exists(szRels))
                {
                    _xmlDoc.Load(relsXmlPath);
                }

                else
                {
                    return bRet;
                }
                RootElement = _xmlDoc.SelectSingleNode("/Relationships");

                if (RootElement == null)
                {
                    return bRet;
                }

                string namespaceRoot = RootElement.NamespaceURI;
                tmpElement = _xmlDoc.CreateNode(XmlNodeType.Element, "Relationship", namespaceRoot);

                if (tmpElement == null)
                {
                    return false;
                }

                RootElement.AppendChild(tmpElement);

                // The Type value is the r namespace URI read from the worksheet root with
                // /sharedStrings appended.
                string sForstr = varNsR + @"/sharedStrings";

                RootElement = tmpElement;

                RootElement.Attributes.GetNamedItem("Id").Value = "rId0";
                RootElement.Attributes.GetNamedItem("Type").Value = sForstr;
                RootElement.Attributes.GetNamedItem("Target").Value = "sharedStrings.xml";

                _xmlDoc.Save(relsXmlPath);

                bRet = true;
            }

            catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "EditBookRels()");
                return bRet;
            }

            return bRet;
        }

        /// <summary>
        /// Moves the inline strings of the loaded sheet into the shared strings table. It keeps the
        /// sheet in sheetDoc and points _xmlDoc at the shared strings, loading xl\sharedStrings.xml
        /// when present and otherwise building an empty one. For a cell with exactly one is child,
        /// the rich-text runs are copied into a new si and the cell is rewritten to refer to it.
        /// Afterwards the shared strings file is saved and, if the part was new, content types and
        /// workbook relationships are updated. The finally block restores _xmlDoc so DoEditXLSX can
        /// save the sheet.
        /// </summary>
        private bool MoveStrings()
        {
            bool bResult = false;
            bool bXmlLoad = false;
            bool AppendSharedXml = false;

            XmlNode ChildNode = null;
            // Keeps the sheet reachable while _xmlDoc is swapped; the finally block puts it back.
            XmlDocument sheetDoc = _xmlDoc;

            try
            {
                string strSNS = string.Empty;

                // Must run before _xmlDoc is replaced, since GetNsURI reads the worksheet root
                // from _xmlDoc.
                GetNsURI(out strSNS);

                _xmlDoc = new XmlDocument();

                string strFilePathName = string.Format("{0}{1}", _szUnCompPath, "\\xl\\sharedStrings.xml");

                if (File.Exists(strFilePathName))
                {
                    if (Load(_szUnCompPath) == false)
                    {
                        return false;
                    }
                }

                else
                {
                    LoadSharedStringsXml(_szUnCompPath, strSNS);
                    // Records that the part did not exist, which later makes the method register
                    // it in [Content_Types].xml and workbook.xml.rels.
                    AppendSharedXml = true;                    
                }

                XmlNode sst = _xmlDoc.SelectSingleNode("/sst");
                if (sst == null)
                {
                    return false;
                }

                int iLen = 0;
                // GetElementsByTagName searches the whole sheet document by qualified name, so it
                // finds row elements wherever they sit under sheetData.
                XmlNodeList RowElementXml = sheetDoc.GetElementsByTagName("row");

                if (RowElementXml == null)
                {
                    return false;
                }

                iLen = RowElementXml.Count;

                for (int i = 0; i < iLen; i++)
                {
                    ChildNode  = RowElementXml.Item(i);

                    if (ChildNode == null)
                    {
                        return false;
                    }

                    XmlNode RowElement = ChildNode;

                    ChildNode = null;

                    long lLen1 = 0;

                    XmlNodeList CList = RowElement.SelectNodes("c");

                    if (CList != null)
                    {
                        lLen1 = CList.Count;

                        for (int j = 0; j < lLen1; j++)
                        {
                            ChildNode = CList.Item(j);

                            if (ChildNode == null)
                            {
                                return false;
                            }

                            XmlNode CsElement = ChildNode;

                            ChildNode = null;

                            long lLen2 = 0;

                            XmlNodeList tmpTList = CsElement.SelectNodes("is");
                            lLen2 = tmpTList.Count;

                            // Only cells with exactly one is child are converted; cells without
                            // one are still rebuilt by TagCEndEdit below.
                            if (tmpTList != null && lLen2 == 1)
                            {
                                ChildNode = tmpTList.Item(0);

                                XmlNode TmpChild = ChildNode;

                                ChildNode = _xmlDoc.CreateNode(XmlNodeType.Element, "si", strSNS);

                                if (ChildNode == null)
                                {
                                    return false;
                                }

                                sst.AppendChild(ChildNode);

                                XmlNode Child = ChildNode;


                                long lLen3 = 0;

                                XmlNodeList tmpRList = TmpChild.SelectNodes("r");

                                if (tmpRList != null)
                                {
                                    lLen3 = tmpRList.Count;

                                    for (int k = 0; k < lLen3; k++)
                                    {
                                        ChildNode = tmpRList.Item(k);

                                        if (ChildNode != null)
                                        {
                                            // ImportNode with deep set to true copies each r run
                                            // and its descendants into the shared strings
                                            // document, since a node from the sheet document
                                            // cannot be appended there directly. The sheet's own
                                            // runs stay in place until DeleteTagIs removes the is.
                                            Child.AppendChild(_xmlDoc.ImportNode(ChildNode, true));
                                        }
                                    }
                                }

                                long ilCount = 0;

                                long lCnt = 0;

                                // The new si is the last entry, so its zero-based index is the
                                // count minus one. With three si entries already present the count
                                // becomes 4 and the cell is given index 3.
                                ilCount = sst.SelectNodes("si").Count;

                                if (ilCount > 0)
                                    lCnt = ilCount - 1;

                                DeleteTagIs(CsElement, lCnt, strSNS);

                                sst.Attributes.GetNamedItem("count").Value = ilCount.ToString();                             

                            }

                            // The copy is made before the original cell is removed, because
                            // TagCEndEdit reads the original's attributes and children.
                            TagCEndEdit(RowElement, CsElement, strSNS);
                            RowElement.RemoveChild(CsElement);
                            bXmlLoad = true;

                        }
                    }

                    if (bXmlLoad)
                    {
                        // bXmlLoad is set for every cell visited, converted or not, so the shared
                        // strings file is saved whenever the row had any c element.
                        _xmlDoc.Save(_xmlSharedStrings);

                        if (AppendSharedXml)
                        {
                            // The content types must list the part and the workbook must refer to
                            // it. If either step fails the method returns false, although the
                            // shared strings file has already been saved.
                            bResult = EditContentType(this._szUnCompPath);

                            if (bResult)
                            {
                                XmlNode worksheet = sheetDoc.SelectSingleNode("/worksheet");

                                if(worksheet != null)
                                {
                                    // The r namespace declaration is taken from the worksheet
                                    // root, so the relationship Type uses the same URI as the
                                    // sheet.
                                    string nsR = worksheet.Attributes.GetNamedItem("xmlns:r").Value;
                                    bResult = EditBookRels(_szUnCompPath, nsR);
                                }
                            }

                            if (bResult == false)
                            {
                                return false;
                            }
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "MoveStrings()");
                return false;
            }
            finally
            {
                // Runs on every exit, including early returns and the catch, so later steps always
                // find the sheet in _xmlDoc.
                _xmlDoc = sheetDoc;
            }
            
            return true;
        }

        /// <summary>
        /// Converts a 1-based column number given as text into column letters. Each pass takes the
        /// remainder modulo 26 (with 0 treated as 26, so 26 maps to Z), stores the matching letter
        /// and divides (n - 1) by 26; letters come out last-first and are reversed into strStr.
        /// Example: "28" gives B then A, reversed to "AB"; "703" gives "AAA". If three passes end
        /// without reaching zero (numbers above 18278) the result is "A". Text that Convert.ToInt16
        /// rejects, including numbers above 32767, leaves strStr empty.
        /// </summary>
        private void ColConbersion(string colVal, out string strStr)
        {
            strStr = string.Empty;
            int idx = 0;
            
            try
            {
                char[] achNum = new char[4];

                char[] achStr = new char[4];

                int iVal = Convert.ToInt16(colVal);

                for (idx = 0; idx < 3; idx++)
                {
                    int iRes;
                    iRes = iVal % 26;

                    if (iRes == 0)
                    {
                        iRes = 26;
                    }
                    // Adding 64 maps 1 to 26 onto the character codes of 'A' to 'Z'.
                    iRes = iRes + 64;

                    achNum[idx] = Convert.ToChar(iRes);
                    // Subtracting 1 before dividing keeps the letters bijective: 26 gives 25 / 26
                    // = 0 and stops at a single Z instead of going on to a second letter.
                    iVal = (iVal - 1) / 26;

                    if (iVal == 0)
                    {
                        break;
                    }
                    if (idx > 2)
                    {
                        break;
                    }
                }

                if (idx < 3)
                {
                    int jx = 0;
                    while (idx >= 0)
                    {
                        achStr[jx] = achNum[idx];
                        idx--;
                        // These '\0' markers are not part of the result, because the string is
                        // built from the first jx characters only.
                        achStr[jx + 1] = '\0';
                        jx++;
                        if (jx > 2)
                        {
                            break;
                        }
                    }

                    strStr = new string(achStr, 0, jx);
                }
                else
                {
                    strStr = "A";
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "ColConbersion()");
            }
        }

        /// <summary>
        /// Adds a dimension element to the sheet when it has none. It returns false when one
        /// already exists or the worksheet root is missing. The range starts at the min attribute
        /// of the first col element and the r attribute of the first row, and it ends at the max of
        /// the last col and the r of the last row. Each value falls back to "1" when its list is
        /// empty. Column numbers are turned into letters by ColConbersion before joining.
        /// </summary>
        private bool SetSheetDimension()
        {
            string strNs;

            // These lookups sit outside the try, so an exception here reaches the catch in
            // DoEditXLSX instead of this method's catch.
            XmlElement RootElement = _xmlDoc.DocumentElement;
            XmlNode TmpPage = RootElement.SelectSingleNode("/worksheet");
            XmlNode ChildNode = null;

            try
            {
                if (TmpPage == null)
                {
                    return false;
                }

                strNs = TmpPage.NamespaceURI;

                XmlNode node = RootElement.ChildNodes.Item(0);
                if (node == null)
                {
                    return false;
                }

                XmlNodeList tmpList = TmpPage.SelectNodes("dimension");

                long lLen = 0;

                if (tmpList != null)
                {
                    lLen = tmpList.Count;
                }

                if (lLen == 0)
                {
                    XmlNode di = _xmlDoc.CreateNode(XmlNodeType.Element, "dimension", strNs);
                    if (di == null)
                    {
                        return false;
                    }
                    
                    // Inserting before the root's first child places the dimension ahead of every
                    // other worksheet child.
                    TmpPage.InsertBefore(di, _xmlDoc.DocumentElement.FirstChild);


                    // Col and row lists come from the whole document, so the first and last
                    // elements in document order decide the range, not the smallest and largest
                    // numbers.
                    tmpList = RootElement.GetElementsByTagName("col");

                    int lTmpLen = 0;

                    var sczMinCol = string.Empty;
                    var sczMaxCol = string.Empty;

                    if (tmpList != null)
                    {
                        lTmpLen = tmpList.Count;

                        if (lTmpLen > 0)
                        {
                            ChildNode = tmpList.Item(0);

                            if (ChildNode != null)
                            {
                                TmpPage = ChildNode;

                                sczMinCol = TmpPage.Attributes.GetNamedItem("min").Value;
                            }

                            ChildNode = tmpList.Item(lTmpLen-1);

                            if (ChildNode != null)
                            {
                               
                                TmpPage = ChildNode;

                                sczMaxCol = TmpPage.Attributes.GetNamedItem("max").Value;
                            }

                            else
                            {
                                sczMinCol = "1";
                                sczMaxCol = "1";
                            }
                        }

                        else
                        {
                            sczMinCol = "1";
                            sczMaxCol = "1";
                        }
                    }
                    else
                    {
                        sczMinCol = "1";
                        sczMaxCol = "1";
                    }

                    lTmpLen = 0;
                    tmpList = RootElement.GetElementsByTagName("row");

                    var sczMinRow = string.Empty;
                    var sczMaxRow = string.Empty;

                    if (tmpList != null)
                    {
                        lTmpLen = tmpList.Count;

                        if (lTmpLen > 0)
                        {
                            ChildNode = tmpList.Item(0);

                            if (ChildNode != null)
                            {

                                TmpPage = ChildNode;

                                sczMinRow = TmpPage.Attributes.GetNamedItem("r").Value;
                            }

                            ChildNode = tmpList.Item(lTmpLen - 1);

                            if (ChildNode != null)
                            {

                                TmpPage = ChildNode;

                                sczMaxRow = TmpPage.Attributes.GetNamedItem("r").Value;
                            }
                            else
                            {
                                sczMinRow = "1";
                                sczMaxRow = "1";
                            }
                        }

                        else
                        {
                            sczMinRow = "1";
                            sczMaxRow = "1";
                        }

                    }

                    else
                    {
                        sczMinRow = "1";
                        sczMaxRow = "1";
                    }

                    string colMin; ;
                    string strColMax;

                    ColConbersion(sczMinCol, out colMin);
                    ColConbersion(sczMaxCol, out strColMax);

                    // For example, col min "1" and max "5" with row r values "1" and "20" give
                    // "A1:E20".
                    var sczDim = colMin + sczMinRow + ':' + strColMax + sczMaxRow;

                    TmpPage = di;
                    TmpPage.Attributes.GetNamedItem("ref").Value = sczDim;

                }
                else
                {
                    return false;
                }
                
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetSheetDimension()");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads the relationships file of a sheet, xl\worksheets\_rels\ followed by filename and
        /// .rels, into _xmlDoc and records its path. This replaces the sheet in _xmlDoc, so callers
        /// must read what they need from the sheet first.
        /// </summary>
        private bool LoadSheetRels(string filename, string szPath)
        {
            try
            {
                string stFilePathName = szPath + @"\xl\worksheets\_rels\" + filename + @".rels";

                _xmlSheetrels = stFilePathName;

                _xmlDoc.Load(_xmlSheetrels);

                if(_xmlDoc != null)
                {
                    return true;
                }

                return true;
            }

            catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadSheetRels()");
                return false;
            }
        }

        /// <summary>
        /// Loads a drawing part from a path relative to the xl folder into _xmlDoc and records the
        /// full path, so Drawing can save the edited drawing back to it.
        /// </summary>
        private bool LoadXLSXDrawing(string szPath, string strPath)
        {
            try
            {
                string stFilePathName = szPath + @"\xl\" + strPath;


                _xmlDrawing = stFilePathName;

                _xmlDoc.Load(_xmlDrawing);

                if(_xmlDoc == null)
                {
                    return false;
                }

                return true;
            }

            catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "LoadXLSXDrawing()");
                return false;
            }
        }
        
        /// <summary>
        /// Edits picture positions in the drawing linked to the sheet. It reads the r:id of the
        /// sheet's drawing element, loads the sheet's rels, finds the Relationship with that Id and
        /// loads the drawing part named by its Target. For each oneCellAnchor it reads extent
        /// values, passes them to GetXLSXSheetPictureX and GetXLSXSheetPictureY and hands the
        /// results to SetPictureXY, then saves the drawing. Returns false when the rels or drawing
        /// cannot be loaded or an exception is caught.
        /// </summary>
        private bool Drawing(string fileName)
        {
            bool bResult = false;

            try
            {
                var rId = string.Empty;

                XmlNode tmpElem = _xmlDoc.SelectSingleNode("/worksheet/drawing");

                if(tmpElem != null)
                {
                    // Read here because LoadSheetRels below replaces the sheet in _xmlDoc.
                    rId = tmpElem.Attributes.GetNamedItem("r:id").Value;
                }

                if(LoadSheetRels(fileName, _szUnCompPath) == false)
                {
                    return false;
                }

                XmlNode tmpNode = _xmlDoc.SelectSingleNode("/Relationships");

                long ilLen = 0;
                XmlNodeList ile = tmpNode.SelectNodes("Relationship");

                if (ile == null)
                {
                    return false;
                }

                ilLen = ile.Count;

                string szTarget = string.Empty;

                for (int i = 0; i < ilLen; i++)
                {
                    XmlNode sheet = ile.Item(i);

                    if (sheet == null)
                    {
                        return false;
                    }

                    var Id = sheet.Attributes.GetNamedItem("Id").Value;

                    if (rId.Equals(Id))
                    {
                        szTarget = sheet.Attributes.GetNamedItem("Target").Value;
                        // Targets in sheet rels are relative to xl\worksheets, for example
                        // "../drawings/drawing1.xml"; dropping the first three characters leaves
                        // "drawings/drawing1.xml", which LoadXLSXDrawing resolves under xl. If
                        // several Ids match, the last one wins.
                        szTarget = szTarget.Substring(3);
                    }
                }

                if(LoadXLSXDrawing(_szUnCompPath, szTarget) == false)
                {
                    return false;
                }
                
                XmlNode elementDrawing = _xmlDoc.SelectSingleNode("/xdr:wsDr");

                if(elementDrawing == null)
                {
                    return false;
                }

                long ilLen2 = 0;

                XmlNodeList anchor = elementDrawing.SelectNodes("xdr:oneCellAnchor");

                if (anchor != null)
                    ilLen2 = anchor.Count;

                for(int i=0; i<ilLen2; i++)
                {
                    XmlNode anchorNode = anchor.Item(i);

                    var ext_cx = string.Empty;
                    var ext_cy = string.Empty;

                    ile = elementDrawing.SelectNodes("xdr:ext");
                    long ilLen3 = 0;

                    if(ile != null)
                    {
                        ilLen3 = ile.Count;
                        
                        if (ilLen3 != 0)
                        {
                            anchorNode = ile.Item(0);

                            if (anchorNode == null)
                            {
                                return false;
                            }

                            ext_cx = anchorNode.Attributes.GetNamedItem("cx").Value;
                            ext_cy = anchorNode.Attributes.GetNamedItem("cy").Value;
                        }
                    }

                    ile = elementDrawing.SelectNodes("xdr:col");
                    long ilLen4 = 0;

                    if (ile != null)
                    {
                        ilLen4 = ile.Count;

                        if (ilLen4 != 0)
                        {
                            anchorNode = ile.Item(0);

                            if (anchorNode == null)
                            {
                                return false;
                            }

                            var a_cx = anchorNode.Value;
                        }
                    }

                   long ilLen5 = 0;

                    ile = elementDrawing.SelectNodes("xdr:row");

                    if (ile != null)
                    {
                        ilLen5 = ile.Count;

                        if (ilLen5 != 0)
                        {
                            anchorNode = ile.Item(0);

                            if (anchorNode == null)
                            {
                                return false;
                            }

                            var a_cx = anchorNode.Value;
                        }
                    }

                    var Varx = GetXLSXSheetPictureX(ext_cx);
                    var Vary = GetXLSXSheetPictureY(ext_cy);

                    SetPictureXY(elementDrawing, Varx, Vary, ext_cx, ext_cy);

                }
                // Written back to the path recorded by LoadXLSXDrawing.
                _xmlDoc.Save(_xmlDrawing);

                bResult = true;
            }

            			
			catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, " Drawing()");
                return false;
            }

            return bResult;
        }

        /// <summary>
        /// Builds an a:xfrm element holding an a:off child for VarX and VarY and an a:ext child for
        /// VarCx and VarCy, and inserts it ahead of the first child of the first spPr under
        /// RootElement. The namespace comes from the xmlns:a declaration on the wsDr root, so the
        /// new elements share the drawing's existing a prefix. Returns without inserting when the
        /// root or the spPr's first child is missing; errors are logged.
        /// </summary>
        private void SetPictureXY(XmlNode RootElement, string VarX, string VarY, string VarCx, string VarCy)
        {
            try
            {
                string strNs;
                XmlNode element = _xmlDoc.SelectSingleNode("/xdr:wsDr");
                if (element == null)
                {
                    return;
                }
                strNs = element.Attributes.GetNamedItem("xmlns:a").Value;

                XmlNodeList spXml = RootElement.SelectNodes("xdr:spPr");

                if (spXml != null)
                {
                    XmlNode ChildNode = spXml.Item(0);
                    XmlNode eom = ChildNode.ChildNodes.Item(0);

                    if (eom == null)
                    {
                        return;
                    }

                    long lenSp = spXml.Count;

                    if (lenSp != 0)
                    {
                        ChildNode = spXml.Item(0);

                        XmlNode sPr = _xmlDoc.CreateNode(XmlNodeType.Element, "a:xfrm", strNs);
                        if (sPr == null || eom == null)
                        {
                            return;
                        }

                        ChildNode.InsertBefore(sPr, eom);

                        element = sPr;

                        sPr = _xmlDoc.CreateNode(XmlNodeType.Element, "a:off", strNs);

                        if (sPr == null)
                        {
                            return;
                        }
                        element.AppendChild(sPr);

                        XmlNode nd = sPr;

                        nd.Attributes.GetNamedItem("x").Value = VarX;
                        nd.Attributes.GetNamedItem("y").Value = VarY;

                        sPr = _xmlDoc.CreateNode(XmlNodeType.Element, "a:ext", strNs);
                        if (sPr == null)
                        {
                            return;
                        }
                        element.AppendChild(sPr);

                        nd = sPr;

                        nd.Attributes.GetNamedItem("cx").Value = VarCx;
                        nd.Attributes.GetNamedItem("cy").Value = VarCy;

                    }
                }

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "SetPictureXY()");
            }
        }

        /// <summary>
        /// Turns a column count into a horizontal offset. It adds the width attributes of the first
        /// strX col elements under /worksheet/cols (or of all of them, if there are fewer) and
        /// multiplies the sum by 66676. Example: strX "2" with widths 10 and 12 gives 22 * 66676 =
        /// 1466872. Returns "0" when cols is missing. Because width is assigned only after the
        /// loop, any value Convert.ToInt16 rejects, such as "8.5", also returns "0".
        /// </summary>
        private string GetXLSXSheetPictureX(string strX)
        {
            int width = 0;

            try
            {
                XmlNode sheetView = _xmlDoc.SelectSingleNode("/worksheet/cols");

                if (sheetView == null)
                {
                    return width.ToString();
                }

                XmlNodeList coleschildList = sheetView.SelectNodes("col");

                if (coleschildList == null)
                {
                    return width.ToString();
                }

                long ilCnt = coleschildList.Count;
                float fPX = 0;
                int i2 = Convert.ToInt16(strX);

                for (int i = 0; i < ilCnt; i++)
                {
                    // strX acts as a limit: "2" stops the loop after items 0 and 1.
                    if (i >= i2)
                    {
                        break;
                    }

                    XmlNode firstSheetView = coleschildList.Item(i);

                    fPX = fPX + Convert.ToInt16(firstSheetView.Attributes.GetNamedItem("width").Value);
                }

                // The float sum is multiplied and then truncated to an int.
                width = (int)(fPX * 66676);

            }

            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetXLSXSheetPictureX()");
                return width.ToString();
            }

            return width.ToString();

        }

        /// <summary>
        /// Same pattern for rows: it sums the ht values of the first strY rows of sheetData and
        /// multiplies by 12700, the number of EMUs in a point, since ht is given in points.
        /// Example: strY "3" with heights 15, 15 and 20 gives 50 * 12700 = 635000. A missing
        /// sheetData or any unparsable value returns "0".
        /// </summary>
        private string GetXLSXSheetPictureY(string strY)
        {
            int height = 0;

            try
            {
                XmlNode sheetView = _xmlDoc.SelectSingleNode("/worksheet/sheetData");

                if (sheetView == null)
                {
                    return height.ToString();
                }

                XmlNodeList rowschildList = sheetView.SelectNodes("row");

                if (rowschildList == null)
                {
                    return height.ToString();
                }

                long ilCnt = rowschildList.Count;
                float fPY = 0;
                int i2 = Convert.ToInt16(strY);

                for (int i = 0; i < ilCnt; i++)
                {
                    if (i >= i2)
                    {
                        break;
                    }

                    XmlNode firstSheetView = rowschildList.Item(i);

                    fPY = fPY + Convert.ToInt16(firstSheetView.Attributes.GetNamedItem("ht").Value);

                }

                height = (int)(fPY * 12700);

            }

            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "GetXLSXSheetPictureY()");
                return height.ToString();

            }
            return height.ToString();

        }
    }

    /// <summary>
    /// Ensures the slide master of an extracted presentation has a txStyles element; the temp path
    /// passed in is only stored.
    /// </summary>
    public class EditPptx
    {
        private string _szTempPath = string.Empty;

        private string _szUnCompPath = string.Empty;
        private XmlDocument _xmlDoc = new XmlDocument();

        public EditPptx(string szUnCompPath, string szTempPath)
        {
            _szUnCompPath = szUnCompPath;
            _szTempPath = szTempPath;
        }

        /// <summary>
        /// Loads ppt\slideMasters\slideMaster.xml, the only master file name looked at. If the
        /// sldMaster root has no txStyles child, it appends one holding empty titleStyle, bodyStyle
        /// and otherStyle elements in that order and saves. Returns true when the element already
        /// existed or was added, and false when the root is missing or an exception is logged.
        /// </summary>
        public bool DoEditPPTX()
        {
            bool bResult = false;

            try
            {
                string sFileName = _szUnCompPath + @"\ppt\slideMasters\slideMaster.xml";

                _xmlDoc.Load(sFileName);

                if (_xmlDoc != null)
                {
                    XmlNode RootElement = _xmlDoc.SelectSingleNode("/p:sldMaster");

                    if (RootElement == null)
                    {
                        return false;
                    }

                    XmlNodeList tmpList = RootElement.SelectNodes("p:txStyles");

                    if (tmpList == null)
                    {
                        return false;
                    }

                    long lLen2 = tmpList.Count;

                    // An existing txStyles is left alone and the file is not rewritten.
                    if (lLen2 == 0)
                    {
                        XmlNode txStyles = _xmlDoc.CreateElement("p:txStyles");

                        if (txStyles == null)
                        {
                            return false;
                        }
                        
                        RootElement.AppendChild(txStyles);

                        XmlNode titleStyle = _xmlDoc.CreateElement("p:titleStyle");

                        if(titleStyle== null)
                        {
                            return false;
                        }

                        txStyles.AppendChild(titleStyle);

                        XmlNode bodyStyle = _xmlDoc.CreateElement("p:bodyStyle");

                        txStyles.AppendChild(bodyStyle);

                        XmlNode otherStyle = _xmlDoc.CreateElement("p:otherStyle");

                        if(otherStyle == null)
                        {
                            return false;
                        }
                        txStyles.AppendChild(otherStyle);

                        _xmlDoc.Save(sFileName);
                    }

                    bResult = true;
                }

                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DoEditPPTX()");
                bResult = false;
            }
            

            return bResult;

        }

    }

    /// <summary>
    /// Adjusts an RTF file so that a \par line follows each line that is exactly \row}.
    /// </summary>
    public class EditRTF
    {
        private string _szTempPath = string.Empty;

        public EditRTF(string szTempPath)
        {
            _szTempPath = szTempPath;
        }

        /// <summary>
        /// Copies the file at _szTempPath line by line to temp2.rtf in the same folder. When a line
        /// contains "\row}", the next line is read as well. If the first is exactly "\row}" and the
        /// second is not "\par", a "\par" line is written between them; otherwise both are written
        /// unchanged. The new file is then copied over the path the object was built with. Returns
        /// true only when at least one \par was inserted, so an unchanged file reports false.
        /// </summary>
        public bool DoEditRTF()
        {
            bool bResult = false;

            try
            {
                string szNewPath = Path.Combine(Path.GetDirectoryName(_szTempPath), "temp2.rtf");
                string szOrgPath = _szTempPath;

                using(StreamReader reader = new StreamReader(_szTempPath))
                {
                    // The StreamWriter wrapping this stream closes it when its using block ends.
                    FileStream file = File.Open(szNewPath, FileMode.Create);

                    using(StreamWriter writer = new StreamWriter(file))
                    {
                        var szReadLine = reader.ReadLine();

                        string szSubReadLine = string.Empty;

                        while (szReadLine != null)
                        {
                            if (szReadLine.IndexOf("\\row}") == -1)
                            {
                                writer.WriteLine(szReadLine);
                            }

                            else
                            {
                                if (!reader.EndOfStream)
                                {
                                    // The paired line is consumed here, so the next read in the
                                    // loop starts after it.
                                    szSubReadLine = reader.ReadLine();
                                }

                                if (szReadLine.Equals(@"\row}") && !szSubReadLine.Equals(@"\par"))
                                {
                                    writer.WriteLine(szReadLine);
                                    writer.WriteLine(@"\par");
                                    writer.WriteLine(szSubReadLine);

                                    bResult = true;
                                }

                                else
                                {
                                    writer.WriteLine(szReadLine);
                                    writer.WriteLine(szSubReadLine);
                                }

                               
                            }

                            if (!reader.EndOfStream)
                            {
                                szReadLine = reader.ReadLine();
                            }
                            else
                            {
                                szReadLine = null;
                            }
                        }

                    }

                    // From here _szTempPath names temp2.rtf, which is the copy source below.
                    _szTempPath = szNewPath;
                }

                // Runs after both using blocks, so the writer has flushed and closed temp2.rtf and
                // the reader has released the input. When called from EditDocTag, the target is
                // the temp copy, not the user's file.
                File.Copy(_szTempPath, szOrgPath, true);

            }

            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "DoEditRTF()");
                bResult = false;
            }
            

            return bResult;
        }
    }

    public class EditDocTag
    {
        /// <summary>
        /// Path of the temp copy; Compression later points it at the rezipped archive, so
        /// FileCopyToOrg copies the edited result.
        /// </summary>
        private string _szTempPath = string.Empty;
        /// <summary>
        /// Folder the archive is extracted into, named temp and placed beside the temp copy.
        /// </summary>
        private string _szUnCompPath = string.Empty;
        private FileCompressionService _FileCompression = new FileCompressionService();

        /// <summary>
        /// Picks a new temp file path and copies the original there, overwriting any file with that
        /// name. Errors are only logged, so EditDocumentTag continues with whatever _szTempPath
        /// holds.
        /// </summary>
        private void FileCopyToTemp(string szOrgPath)
        {
            try
            {
                HelperMakeTmpPath(szOrgPath);
                File.Copy(szOrgPath, _szTempPath, true);
            }

            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "FileCopyToTemp()");
            }
        }

        /// <summary>
        /// Builds the temp file path: under the system temp folder, a folder named after this
        /// assembly's first module without its extension, then a random file name carrying the
        /// original extension. For report.xlsx in a module DrataVo.dll, the result looks like
        /// %TEMP%\DrataVo\k3fq2x1a.xlsx.
        /// </summary>
        private void HelperMakeTmpPath(string szOrgFile)
        {
            try
            {
                string szTempPath = Path.GetTempPath();
                var stPathName = Path.GetExtension(szOrgFile);

                System.Reflection.Module CurrentModule = typeof(EditDocTag).Assembly.GetModules()[0];

                string stModuleName = Path.GetFileNameWithoutExtension(CurrentModule.Name);

                szTempPath = Path.Combine(szTempPath, stModuleName);

                if (!File.Exists(szTempPath))
                {
                    Directory.CreateDirectory(Path.Combine(szTempPath, stModuleName));
                }

                // GetRandomFileName returns a name with its own random extension. That extension
                // is dropped and the original one appended, so the later steps see the right file
                // type.
                var szTempFilePath = Path.Combine(szTempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + stPathName);

                _szTempPath = szTempFilePath;
            }

            catch(Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "HelperMakeTmpPath()");
            }
        }

        /// <summary>
        /// Copies the edited file at _szTempPath over the original when bResult is true, and
        /// reports whether that copy took place. EditDocumentTag calls it only after a successful
        /// edit.
        /// </summary>
        private bool FileCopyToOrg(string szOrgPath, bool bResult)
        {
            bool bCopied = false;
            try
            {
                string strPath = string.Empty;
                if (bResult)
                {
                    File.Copy(_szTempPath, szOrgPath, true);
                    bCopied = true;
                }
                _szTempPath = Path.GetDirectoryName(strPath);
                SerializeManager.FileHelper.DeleteDirectoryContents(strPath);
            }

            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "FileCopyToOrg()");
            }
            return bCopied;
        }

        /// <summary>
        /// Extracts the archive at _szTempPath into a folder named temp next to it, for example
        /// %TEMP%\DrataVo\temp, and stores that folder in _szUnCompPath for the edit classes.
        /// </summary>
        private bool UnCompression()
        {
            bool bResult = false;

            try
            {
                string TempPath = Path.GetDirectoryName(_szTempPath);

                _szUnCompPath = TempPath + @"\temp";

                bResult = _FileCompression.UnCompression(_szTempPath, _szUnCompPath);
                return bResult;
            }

            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "UnCompression()");
                return false;
            }
        }

        /// <summary>
        /// Zips _szUnCompPath into szCompPath and points _szTempPath at the new archive, so the
        /// copy-back uses the rezipped file. The path changes even when compression reports
        /// failure, but EditDocumentTag then skips the copy.
        /// </summary>
        private bool Compression(string szCompPath)
        {
            try
            {
                bool bResult = false;

                bResult = _FileCompression.Compression(_szUnCompPath, szCompPath);

                _szTempPath = szCompPath;

                return bResult;

            }
            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "Compression()");
                return false;
            }
        }
        
        /// <summary>
        /// Main entry point. It rejects an empty or missing path, copies the file to a temp
        /// location and dispatches on the extension, ignoring case. For .xlsx and .pptx it unzips,
        /// edits and rezips; for .rtf it edits the copy directly. Any other extension leaves
        /// bResult false, so nothing is copied back. Returns true only when the edit and the copy
        /// back both succeed; exceptions are logged and give false.
        /// </summary>
        public bool EditDocumentTag(string szFilePath)
        {
            bool bResult = false;

            try
            {
                // An empty path yields an empty extension, and the length check just below rejects
                // it anyway.
                string ExtenstionStr = Path.GetExtension(szFilePath);

                if (szFilePath.Length == 0)
                {
                    return false;
                }

                if (!File.Exists(szFilePath))
                {
                    return false;
                }

                // The steps below touch only the copy; the original changes only through
                // FileCopyToOrg at the end.
                this.FileCopyToTemp(szFilePath);


                if (ExtenstionStr.Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    bResult = UnCompression();

                    if (bResult)   
                    {
                        EditXlsx _XlsxCompressData = new EditXlsx(_szUnCompPath, _szTempPath);
                        // EditXlsx works from the extraction folder given to its constructor.
                        bResult = _XlsxCompressData.DoEditXLSX(szFilePath);

                        if (bResult)
                        {
                            string strTempPath = Path.GetDirectoryName(_szUnCompPath);
                            string strCompPath = strTempPath + @"temp2.xlsx";
                            bResult = Compression(strCompPath);
                        }
                    }
                }

                else if (ExtenstionStr.Equals(".pptx", StringComparison.OrdinalIgnoreCase))
                {
                    bResult = UnCompression();
                    if (bResult)
                    {
                        EditPptx _PptxCompressData = new EditPptx(_szUnCompPath, _szTempPath);
                        bResult = _PptxCompressData.DoEditPPTX();

                        if (bResult)
                        {
                            string strTempPath = Path.GetDirectoryName(_szUnCompPath);
                            string strCompPath = strTempPath + @"temp2.pptx";
                            bResult = Compression(strCompPath);
                        }
                    }

                }

                else if (ExtenstionStr.Equals(".rtf", StringComparison.OrdinalIgnoreCase))
                {
                    // EditRTF rewrites the temp copy in place, and that copy is what FileCopyToOrg
                    // sends back.
                    EditRTF _RTFCompressData = new EditRTF(_szTempPath);
                    bResult = _RTFCompressData.DoEditRTF();

                }

                if (bResult)
                {
                    // Reached only with bResult true, so the copy is always attempted here and its
                    // outcome becomes the result.
                    bResult = FileCopyToOrg(szFilePath, bResult);
                }

            }

            catch (Exception ex)
            {
                LogUtility.Logger.WriteLog(ex.Message, "EditDocumentTag()");
            }

            return bResult;
        }

    }
}
