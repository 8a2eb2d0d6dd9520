/*
 * Reads and edits XML files in two ways. An instance resolves a path once and loads it into an
 * XmlDocument. It then answers XPath get and set calls against that in-memory copy and writes it
 * back only when save is called. The static methods instead load the file on each call and walk
 * the tree depth-first for the first element whose name matches case-insensitively. They read,
 * overwrite or empty that element, then save the file at once. Both ways resolve paths through
 * CheckXmlFile, which falls back to the web application's virtual path mapping.
 */
using System;
using System.Web;
using System.Xml;
using System.IO;

namespace RALROREL.Common

{
    public class XMLOperate
    {
        /// <summary>
        /// Held in memory between calls, so edits are lost unless save runs.
        /// </summary>
        private XmlDocument mDoc;
        private string fileName = string.Empty;

        #region 初始化

        /// <summary>
        /// 初始化XML文章
        /// </summary>
        /// <param name="_fileName">檔名[使用相对路径表示]</param>
        public XMLOperate(string _fileName)
        {
            // The resolved path is kept so that save writes back to the same file that was read.
            this.fileName = CheckXmlFile(_fileName);
            mDoc = new XmlDocument();
            try
            {
                // Any load error, such as a missing file or malformed XML, reaches the caller.
                mDoc.Load(this.fileName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 文档对应的Xml数据
        /// </summary>
        public string DocumentXml{get{return mDoc.InnerXml;}}

        /// <summary>
        /// 文档对应的XmlDocument对象.
        /// </summary>
        public XmlDocument Document
        {
            get{ return mDoc;}
            // Replacing the document makes later save calls write the new one under the original
            // file name.
            set{mDoc=value;}
        }

        #endregion

        #region 节点操作

        /// <summary>
        /// 保存文档.
        /// </summary>
        public void save(){mDoc.Save(fileName);}

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="xpath">XPath路径</param>
        /// <param name="key">keyName</param>
        /// <param name="value">keyValue</param>
        public void SetAttribute(string xpath,string key,string value)
        {
            // SetNamedItem replaces an existing attribute of the same name or adds a new one;
            // xpath must match a node, since SelectSingleNode returns null otherwise and the call
            // throws NullReferenceException.
            XmlAttribute Node =  mDoc.CreateAttribute(key);
            Node.Value = value;
            mDoc.SelectSingleNode(xpath).Attributes.SetNamedItem(Node);
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="xpath">NodeKey</param>
        /// <param name="name">KeyName</param>
        /// <returns></returns>
        public string GetAttribute(string xpath,string name)
        {
            // A missing attribute yields an empty string, but a missing node still throws because
            // Attributes is read from null.
            XmlAttribute Node = mDoc.SelectSingleNode(xpath).Attributes[name];
            return Node == null ? "" : Node.Value;
        }

        /// <summary>
        /// 设置节点文本
        /// </summary>
        /// <param name="xpath">节点路径</param>
        /// <param name="Text">文本</param>
        public void SetXMLNodeText(string xpath,string Text)
        {
            XmlNode xml = mDoc.SelectSingleNode(xpath);
            // Setting InnerText replaces all child nodes of the match with one text node, so
            // nested elements are lost.
            xml.InnerText = Text;
        }

        /// <summary>
        /// 获取节点文本
        /// </summary>
        /// <param name="xpath">节点路径路径</param>
        /// <returns></returns>
        public string GetXMLNodeText(string xpath)
        {
            XmlNode xml = mDoc.SelectSingleNode(xpath);
            // Concatenates the text of all descendants, so <a>x<b>y</b></a> gives "xy".
            return xml.InnerText;
        }

        /// <summary>
        /// 设置節點XML
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="xml"></param>
        public void SetXMLNodeXml(string xpath,string xml)
        {
            XmlNode Node =  mDoc.SelectSingleNode(xpath);
            // The string is parsed as a fragment in this document's context and replaces the
            // node's children; malformed markup throws XmlException.
            Node.InnerXml = xml;
        }

        /// <summary>
        /// 获取节点XML
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public string GetXMLNodeXml(string xpath)
        {
            XmlNode Node = mDoc.SelectSingleNode(xpath);
            // Returns only the children's markup, without the node's own tag.
            return Node.InnerXml;
        }

        #endregion

        #region 操作XML文件方法(檔案基本操作)

        /// <summary>
        /// 檢查Xml文件是否存在
        /// </summary>
        /// <param name="xmlfile"></param>
        /// <returns></returns>
        public static string CheckXmlFile(string xmlfile)
        {
            string FileName = "";
            // A path that exists on disk is used as given, and any other is treated as a virtual
            // path of the web application.
            if(File.Exists(xmlfile))
            {
                FileName = xmlfile;
            }
            else
            {
                // Needs an active HTTP request, since HttpContext.Current is null outside one;
                // MapPath does not check that the mapped file exists, so a later Load still fails
                // on a missing file.
                FileName = HttpContext.Current.Server.MapPath(xmlfile);
            }
            return FileName;
        }

        /// <summary>
        /// 獲得Xml文檔根節點下，鍵值為Keys的值
        /// </summary>
        /// <param name="xmlfile">xml文檔的檔名</param>
        /// <param name="Keys">key鍵的值</param>
        /// <returns></returns>
        [Obsolete]
        public static string GetXMLValueforKey(string xmlfile,string Keys)
        {
            string values = "";
            string FileName = CheckXmlFile(xmlfile);
            if(FileName != "")
            {
                // Loads the file again on every call, so no state is shared with instances.
                XmlDataDocument doc = new XmlDataDocument();
                doc.Load(FileName);
                // values stays empty when no element matches.
                GetXmlNodeListKeyForValue(doc.ChildNodes,Keys,ref values);
            }
            return values;
        }

        /// <summary>
        /// 獲得Xml文檔指定table下，鍵值為Keys的值
        /// </summary>
        /// <param name="xmlfile">xml文檔的檔名</param>
        /// <param name="Table">Table節點名</param>
        /// <param name="Keys">key鍵的值</param>
        /// <returns></returns>
        [Obsolete]
        public static string GetXMLValueforKey(string xmlfile, string Table,string Keys)
        {
            string values = "";
            string FileName = CheckXmlFile(xmlfile);
            if(FileName != "")
            {
                XmlDataDocument doc = new XmlDataDocument();
                doc.Load(FileName);
                GetXmlNodeListKeyForValue(doc.ChildNodes,Table,Keys,ref values);
            }
            return values;
        }

        /// <summary>
        /// 獲得XML指定節點以下的鍵名為key的值
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="key">key鍵名</param>
        /// <param name="values">返回值</param>
        private static bool GetXmlNodeListKeyForValue(XmlNodeList nodelist,string key,ref string values)
        {
            for(int i=0;i<nodelist.Count;i++)
            {
                // Both names are lowered and trimmed, so "DB " matches <db>, while text nodes are
                // named "#text" and match no ordinary key.
                if(nodelist.Item(i).Name.ToLower().Trim() == key.ToLower().Trim())
                {
                    // The first match in document order wins, because a node is tested before its
                    // subtree and its subtree before later siblings; for
                    // <config><db>abc</db></config> and key "DB" the walk passes config, enters it
                    // and returns "abc".
                    values = nodelist.Item(i).InnerText;
                    return true;
                }
                else
                {
                    // A true result from the subtree stops the whole walk, so deeper duplicates
                    // and later siblings are never read.
                    if (GetXmlNodeListKeyForValue(nodelist[i].ChildNodes,key,ref values)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 獲得XML指定節點以下的鍵名為key的值
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="table">指定節點名</param>
        /// <param name="key">key鍵名</param>
        /// <param name="values">返回值</param>
        private static bool GetXmlNodeListKeyForValue(XmlNodeList nodelist,string table,string key,ref string values)
        {
            for(int i=0;i<nodelist.Count;i++)
            {
                // Once an element named table is found, only its direct children are tested
                // against key.
                if(nodelist.Item(i).Name.ToLower().Trim() == table.ToLower().Trim())
                {
                    for(int j=0;j<nodelist.Item(i).ChildNodes.Count;j++)
                    {
                        if(nodelist.Item(i).ChildNodes[j].Name.ToLower().Trim() == key.ToLower().Trim())
                        {
                            values = nodelist.Item(i).ChildNodes[j].InnerText;
                            return true;
                        }
                        else
                        {
                            // A non-matching child is searched only for a nested element named
                            // table, not for key at any depth;
                            // <root><app><key>1</key></app></root> with table "app" and key "key"
                            // returns "1", but <app><x><key/></x></app> finds nothing.
                            if (GetXmlNodeListKeyForValue(nodelist.Item(i).ChildNodes[j].ChildNodes,table,key,ref values)) return true;
                        }
                    }
                }
                else
                {
                    // Other elements are entered only to look for the table element.
                    if (GetXmlNodeListKeyForValue(nodelist[i].ChildNodes,table,key,ref values)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 設置Xml文檔根節點下，鍵值為key的值
        /// </summary>
        /// <param name="xmlfile">檔名</param>
        /// <param name="Keys">key鍵名</param>
        /// <param name="Values">key鍵設定的值</param>
        [Obsolete]
        public static void SetXMLValueforKey(string xmlfile,string Keys,string Values)
        {
            string FileName = CheckXmlFile(xmlfile);
            if(FileName != "")
            {
                XmlDataDocument doc = new XmlDataDocument();
                doc.Load(FileName);
                // The file is saved whether or not an element matched.
                SetXMLNodeListKeyForValues(doc.ChildNodes,Keys,Values);
                doc.Save(FileName);
            }
        }

        /// <summary>
        /// 設置Xml的指定節點下，鍵值為key的值
        /// </summary>
        /// <param name="xmlfile">檔名</param>
        /// <param name="Table">指定節點</param>
        /// <param name="Keys">key鍵名</param>
        /// <param name="Values">key鍵設定的值</param>
        [Obsolete]
        public static void SetXMLValueforKey(string xmlfile, string Table, string Keys,string Values)
        {
            string FileName = CheckXmlFile(xmlfile);
            if(FileName != "")
            {
                XmlDataDocument doc = new XmlDataDocument();
                doc.Load(FileName);
                SetXMLNodeListKeyForValues(doc.ChildNodes,Table,Keys,Values);
                doc.Save(FileName);
            }
        }

        /// <summary>
        /// 設置XML指定節點以下的鍵名為key的值
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="key">key鍵名</param>
        /// <param name="values">要設置的值</param>
        private static bool SetXMLNodeListKeyForValues(XmlNodeList nodelist,string key,string values)
        {
            for(int i=0;i<nodelist.Count;i++)
            {
                // Same case-insensitive, first-match walk as the reading overload.
                if(nodelist.Item(i).Name.ToLower().Trim() == key.ToLower().Trim())
                {
                    // InnerText replaces the match's children with a single text node, and only
                    // the first match is changed.
                    nodelist.Item(i).InnerText = values;
                    return true;
                }
                else
                {
                    if (SetXMLNodeListKeyForValues(nodelist[i].ChildNodes,key,values)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 設置XML指定節點以下的鍵名為key的值
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="table">指定節點名</param>
        /// <param name="key">key鍵名</param>
        /// <param name="values">要設置的值</param>
        private static bool SetXMLNodeListKeyForValues(XmlNodeList nodelist,string table,string key,string values)
        {
            for(int i=0;i<nodelist.Count;i++)
            {
                // Same rule as the reading overload with a table: the table element anywhere, then
                // key among its direct children.
                if(nodelist.Item(i).Name.ToLower().Trim() == table.ToLower().Trim())
                {
                    for(int j=0;j<nodelist.Item(i).ChildNodes.Count;j++)
                    {
                        if(nodelist.Item(i).ChildNodes[j].Name.ToLower().Trim() == key.ToLower().Trim())
                        {
                            // Only a direct child of the table element is changed, in the same
                            // search order as the reading overload.
                            nodelist.Item(i).ChildNodes[j].InnerText = values;
                            return true;
                        }
                        else
                        {
                            if (SetXMLNodeListKeyForValues(nodelist.Item(i).ChildNodes[j].ChildNodes,table,key,values)) return true;
                        }
                    }
                }
                else
                {
                    if (SetXMLNodeListKeyForValues(nodelist[i].ChildNodes,table,key,values)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 刪除Xml文檔中，根節點下指定鍵key的值
        /// </summary>
        /// <param name="xmlfile">xml文檔的檔名</param>
        /// <param name="key">待刪除的節點名</param>
        public static void DropXMLKeyAndValue(string xmlfile,string key)
        {
            string FileName = CheckXmlFile(xmlfile);
            if(FileName != "")
            {
                // Uses a plain XmlDocument, but the load, search and save follow the same pattern
                // as the Set methods.
                XmlDocument doc = new XmlDocument();
                doc.Load(FileName);
                DeleteXMLNodeListKey(doc.ChildNodes,key);
                doc.Save(FileName);
            }
        }

        /// <summary>
        /// 刪除Xml文檔中，指定的Table節點下鍵key的值
        /// </summary>
        /// <param name="xmlfile">xml文檔的檔名</param>
        /// <param name="Table">Table節點名</param>
        /// <param name="key">待刪除的節點名</param>
        public static void DropXMLKeyAndValue(string xmlfile, string Table,string key)
        {
            string FileName = CheckXmlFile(xmlfile);
            if(FileName != "")
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FileName);
                DeleteXMLNodeListKey(doc.ChildNodes,Table,key);
                doc.Save(FileName);
            }
        }

        /// <summary>
        /// 刪除XML文檔指定節點下的，key的內容
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="key">鍵名</param>
        private static bool DeleteXMLNodeListKey(XmlNodeList nodelist,string key)
        {
            for(int i=0;i<nodelist.Count;i++)
            {
                // Same case-insensitive, first-match walk as the reading overload.
                if(nodelist.Item(i).Name.ToLower().Trim() == key.ToLower().Trim())
                {
                    // RemoveAll clears the node's children and attributes but leaves the empty
                    // element in place, so <db a="1">abc</db> is saved as <db />.
                    nodelist.Item(i).RemoveAll();
                    return true;
                }
                else
                {
                    if (DeleteXMLNodeListKey(nodelist[i].ChildNodes,key)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 刪除XML文檔指定Table節點下指定節點下的，key的內容
        /// </summary>
        /// <param name="nodelist"></param>
        /// <param name="table"></param>
        /// <param name="key">鍵名</param>
        private static bool DeleteXMLNodeListKey(XmlNodeList nodelist,string table,string key)
        {
            for(int i=0;i<nodelist.Count;i++)
            {
                // Same table-then-direct-child rule as the reading overload with a table.
                if(nodelist.Item(i).Name.ToLower().Trim() == table.ToLower().Trim())
                {
                    for(int j=0;j<nodelist.Item(i).ChildNodes.Count;j++)
                    {
                        if(nodelist.Item(i).ChildNodes[j].Name.ToLower().Trim() == key.ToLower().Trim())
                        {
                            // Only the first direct-child match under the first table element that
                            // holds one is emptied.
                            nodelist.Item(i).ChildNodes[j].RemoveAll();
                            return true;
                        }
                        else
                        {
                            if (DeleteXMLNodeListKey(nodelist.Item(i).ChildNodes[j].ChildNodes,table,key)) return true;
                        }
                    }
                }
                else
                {
                    if (DeleteXMLNodeListKey(nodelist[i].ChildNodes,table,key)) return true;
                }
            }
            return false;
        }

        #endregion
    }
}
