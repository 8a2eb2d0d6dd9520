/*
 * Reads and writes appSettings entries of a .NET configuration file, and reads, sets or empties
 * named elements in any XML file. The constructors fix BasePath and ConfigFile, either from an
 * explicit path or from the application type, which is detected when none is given. GetValue,
 * SetValue and removeElement all go through CheckConfigIsHaveKey, which reloads the file. It
 * leaves the document, the appSettings node, the matching element, a message and a found flag in
 * fields that the caller reads next. The XML file methods resolve a bare name against BasePath,
 * search the whole tree depth first by trimmed name with case ignored, and save the changed
 * document back to the same path.
 */
using System;
using System.Xml;
using System.IO;

namespace RALROREL.Common
{
    public class ConfigOperate
    {  
        /// <summary>
        /// Holds the appSettings node from the last lookup; removeElement removes its child from
        /// this node directly.
        /// </summary>
        private XmlNode node = null;
        /// <summary>
        /// Set by each CheckConfigIsHaveKey call and read by the caller immediately afterwards.
        /// Calls on one instance share it.
        /// </summary>
        private bool ConfigIsHaveKey = false;
        /// <summary>
        /// Carries either the found value or an error text; only ConfigIsHaveKey tells which one it
        /// is.
        /// </summary>
        private string message;
        private XmlElement xmlelement = null;
        private XmlDocument xmldocument;
        /// <summary>
        /// Stays empty until a constructor or CheckBasePath fills it. All appSettings methods load
        /// and save this path.
        /// </summary>
        private string ConfigFile = "";
        public string BasePath = "";
        public AppType Apptype;
        /// <summary>
        /// Without an argument, Apptype keeps its field default when CheckBasePath runs.
        /// </summary>
        public ConfigOperate()
        {
            CheckBasePath();
        }

        public ConfigOperate(AppType apptype)
        {
            this.Apptype = apptype;
            CheckBasePath();
        }

        private void CheckBasePath()
        {
            // In both constructors that call this method BasePath is still empty, so the body
            // always runs there.
            if (BasePath == "")
            {
                if (Apptype == AppType.NULL)
                {
                    BasePath = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;                                    
                    ConfigFile = System.Windows.Forms.Application.ExecutablePath + ".config";
                    // Decides the host by where the executable lives. With base "d:\app\" and
                    // executable "d:\app\x.exe" the base is found, so the type is Windows and the
                    // config is "d:\app\x.exe.config". If the base is not found in the executable
                    // path, the code assumes web hosting and uses web.config.
                    if (ConfigFile.IndexOf(BasePath) < 0)
                    {
                        this.Apptype = AppType.Web;
                        ConfigFile = BasePath + "web.config";
                    }
                    else
                        this.Apptype = AppType.Windows;
                }
                else
                {
                    // Any other AppType value leaves both BasePath and ConfigFile empty.
                    switch (Apptype)
                    {
                        case AppType.Web:
                            // MapPath("/") maps the site root and needs a current HTTP request;
                            // outside a request, HttpContext.Current is null.
                            BasePath = System.Web.HttpContext.Current.Server.MapPath("/");
                            ConfigFile = BasePath + "web.config";
                            break;
                        case AppType.Windows:
                            // The current directory can differ from the executable's folder, so a
                            // relative XML name is resolved against wherever the process was
                            // started.
                            BasePath = System.Environment.CurrentDirectory;                            
                            ConfigFile = System.Windows.Forms.Application.ExecutablePath + ".config";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// An explicit path sets both fields directly. Apptype stays unset and CheckBasePath is not
        /// called.
        /// </summary>
        public ConfigOperate(string ConfigPath)
        {//exp:d:\wwwroot\aa\web.config
            FileInfo fi = new FileInfo(ConfigPath);
            ConfigFile = fi.FullName;
            BasePath = fi.DirectoryName;             
        }

        //获取键值
        /// <summary>
        /// 获取AppSettings的value
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>返回值，如果不存在或出错则返回空字符串</returns>
        public string GetValue(string key)
        {            
            // The returned string holds error text when the key is missing, so the flag decides
            // between the value and "".
            string result = CheckConfigIsHaveKey(key);
            if (ConfigIsHaveKey)
                return result;
            else
                return "";
        }

        private string CheckConfigIsHaveKey(string key)
        {
            try
            {
                // The file is loaded again on every call, so edits made on disk by others are
                // picked up.
                xmldocument = new XmlDocument();
                xmldocument.Load(ConfigFile);
                // The "//" path finds the first appSettings element at any depth in the document.
                node = xmldocument.SelectSingleNode(@"//appSettings");
                if (node == null)
                {
                    message = "配置文件" + ConfigFile + "缺少<appSettings/>项";
                    ConfigIsHaveKey = false;
                }
                else
                {
                    xmlelement = (XmlElement)node.SelectSingleNode(@"add[@key='" + key + "']");
                    if (xmlelement == null)
                    {
                        message = "键" + key + "不存在";
                        ConfigIsHaveKey = false;
                    }
                    else
                    {
                        // The value goes into message, the same field that error texts use.
                        message = xmlelement.GetAttribute("value");
                        ConfigIsHaveKey = true;
                    }
                }
            }
            catch (Exception err)
            {
                // A missing or malformed file lands here: the flag is false and message names the
                // file, the key and the error.
                ConfigIsHaveKey = false;
                message = "配置文件" + ConfigFile + "中获取" + key + "的value失败，" + err.Message;
            }
            return message;
        }

        /// <summary>
        /// 设置AppSetting的key节点的value属性为value
        /// 如果没有key，则插入一个新的key
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void SetValue(string key, string value)
        {
            // Called only to set ConfigIsHaveKey; the document it loads is replaced on the next
            // line.
            CheckConfigIsHaveKey(key);
            xmldocument = new XmlDocument();
            xmldocument.Load(ConfigFile);
            node = xmldocument.SelectSingleNode(@"//appSettings");
            // When the section is missing, an empty appSettings is appended to the root
            // configuration element and saved. The method then calls itself, which reloads the
            // file and now finds the section. The save at the end then writes the document that
            // the inner call left in xmldocument a second time.
            if (node == null)
            {
                node = xmldocument.SelectSingleNode(@"configuration");
                xmlelement = xmldocument.CreateElement("appSettings");
                node.AppendChild(xmlelement);
                SaveConfigFile();
                SetValue(key, value);
            }
            else
            {
                if (ConfigIsHaveKey)
                {
                    // The flag came from the earlier load, so the element is looked up again in
                    // this freshly loaded document before it is changed.
                    xmlelement = (XmlElement)node.SelectSingleNode(@"add[@key='" + key + "']");
                    xmlelement.SetAttribute("value", value);
                }
                else
                {
                    // A missing key becomes a new add element at the end of the section.
                    xmlelement = xmldocument.CreateElement("add");
                    xmlelement.SetAttribute("key", key);
                    xmlelement.SetAttribute("value", value);
                    node.AppendChild(xmlelement);
                }
            }
            SaveConfigFile();
        }

        public void removeElement(string key)
        {          
            // The removal and the save both use the document loaded by this lookup, held in node
            // and xmldocument.
            CheckConfigIsHaveKey(key);
            if(ConfigIsHaveKey)
            {
                node.RemoveChild(node.SelectSingleNode(@"add[@key='" + key + "']"));
                SaveConfigFile();
            }
        }

        /// <summary>
        /// 保存配置文件信息
        /// </summary>
        private void SaveConfigFile()
        {
            try
            {
                // Rewrites the whole file, indented, from the document currently held in
                // xmldocument.
                using (XmlTextWriter xtw = new XmlTextWriter(ConfigFile, null))
                {
                    xtw.Formatting = Formatting.Indented;
                    xmldocument.WriteTo(xtw);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 获取指定xml文件中的值
        /// </summary>
        /// <param name="xmlfile">xml文件名</param>
        /// <param name="Keys">节点名称</param>
        /// <returns>节点中的值</returns>
        public string GetXMLValueforKey(string xmlfile, string Keys)
        {
            // An empty Table selects the search by element name alone.
            return GetXMLValueforKey(xmlfile,"",Keys);
        }
        public string GetXMLValueforKey(string xmlfile,string Table, string Keys)
        {
            string result = "";
        
            // The ref argument can be rewritten to a path under BasePath. The method returns ""
            // when the file is not found or no element matches.
            if (CheckXmlFileIsExists(ref xmlfile))
            {
                xmldocument = new XmlDocument();
                xmldocument.Load(xmlfile);
                if (Table == "")
                    getxmlnodevalue(xmldocument.ChildNodes, Keys, ref result);
                else
                getxmlnodevalue(xmldocument.ChildNodes, Table, Keys, ref result);
            }
            return result;

        }
        /// <summary>
        /// Searches depth first in document order and returns on the first element whose trimmed
        /// name matches, ignoring case. InnerText joins all text below it: in
        /// &lt;a&gt;&lt;b&gt;1&lt;/b&gt;&lt;b&gt;2&lt;/b&gt;&lt;/a&gt;, key "B" gives "1".
        /// </summary>
        private static bool getxmlnodevalue(XmlNodeList nodelist, string key, ref string values)
        {
            for (int i = 0; i < nodelist.Count; i++)
            {
                if (nodelist.Item(i).Name.ToLower().Trim() == key.ToLower().Trim())
                {
                    values = nodelist.Item(i).InnerText;
                    return true;
                }
                else
                {
                    if (getxmlnodevalue(nodelist[i].ChildNodes, key, ref values)) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only the children of an element named table are compared with key; a child that does not
        /// match is searched only for a further element named table. In
        /// &lt;cfg&gt;&lt;db&gt;&lt;conn&gt;x&lt;/conn&gt;&lt;/db&gt;&lt;/cfg&gt;, table "db" with
        /// key "conn" gives "x".
        /// </summary>
        private static bool getxmlnodevalue(XmlNodeList nodelist, string table, string key, ref string values)
        {
            for (int i = 0; i < nodelist.Count; i++)
            {
                // The else below pairs with this if; the for loop is the whole body of the if.
                if (nodelist.Item(i).Name.ToLower().Trim() == table.ToLower().Trim())
                    for(int j=0;j<nodelist.Item(i).ChildNodes.Count;j++)
                    {
                        if (nodelist.Item(i).ChildNodes[j].Name.ToLower().Trim() == key.ToLower().Trim())
                        {
                            values = nodelist.Item(i).ChildNodes[j].InnerText;
                            return true;
                        }
                        else
                        {
                            if (getxmlnodevalue(nodelist.Item(i).ChildNodes[j].ChildNodes, table, key, ref values)) return true;
                        }
                    }
                else
                {
                    if (getxmlnodevalue(nodelist[i].ChildNodes, table, key, ref values)) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike the instance overloads, this one loads the path exactly as given with no BasePath
        /// fallback, so a load error reaches the caller.
        /// </summary>
        public static string GetXmlValueforKey(string xmlfile, string Keys)
        {
            string result = "";
            XmlDocument xmldocument = new XmlDocument();
            xmldocument.Load(xmlfile);           
            getxmlnodevalue(xmldocument.ChildNodes, Keys, ref result);           
            return result;

        }

        //设置值
        /// <summary>
        /// 为指定的键修改值
        /// </summary>
        /// <param name="xmlfile">xml文件</param>
        /// <param name="Keys">键或节点名称</param>
        /// <param name="Values">值或节点内容</param>
        /// 
        public void SetXMLValueForKey(string xmlfile, string Keys, string Values)
        {
            SetXMLValueForKey(xmlfile, "", Keys, Values);
 
        }
        /// <summary>
        /// Setting InnerText replaces every child of the first matching element with a single text
        /// node.
        /// </summary>
        private static bool setxmlvalues(XmlNodeList nodelist, string key, string values)
        {           
            for (int i = 0; i < nodelist.Count; i++)
            {
                if (nodelist.Item(i).Name.ToLower().Trim() == key.ToLower().Trim())
                {
                    nodelist.Item(i).InnerText = values;
                    return true;
                }
                else
                {
                    if (setxmlvalues(nodelist[i].ChildNodes, key, values)) return true;
                }
            }            
            return false;
        }
        /// <summary>
        /// Walks the tree the same way as the table overload of getxmlnodevalue, but writes instead
        /// of reads.
        /// </summary>
        private static bool setxmlvalues(XmlNodeList nodelist, string table,string key, string values)
        {
            for (int i = 0; i < nodelist.Count; i++)
            {
                if (nodelist.Item(i).Name.ToLower().Trim() == table.ToLower().Trim())
                    for (int j = 0; j < nodelist.Item(i).ChildNodes.Count; j++)
                    {
                        if (nodelist.Item(i).ChildNodes[j].Name.ToLower().Trim() == key.ToLower().Trim())
                        {
                            nodelist.Item(i).ChildNodes[j].InnerText = values;
                            return true;
                        }
                        else
                        {
                            if (setxmlvalues(nodelist.Item(i).ChildNodes[j].ChildNodes, table, key, values)) return true;
                        }
                    }
                else
                {
                    if (setxmlvalues(nodelist[i].ChildNodes, table, key, values)) return true;
                }
            }
            return false;
        }
        public void SetXMLValueForKey(string xmlfile, string Table, string Keys, string Values)
        {
            if (CheckXmlFileIsExists(ref xmlfile))
            {
                xmldocument = new XmlDocument();
                xmldocument.Load(xmlfile);               
                if (Table == "")
                    setxmlvalues(xmldocument.ChildNodes, Keys, Values);
                else
                    setxmlvalues(xmldocument.ChildNodes, Table, Keys, Values);
                // The file is saved even when no element matched.
                xmldocument.Save(xmlfile);
            }
 
        }

        //删除键值
        /// <summary>
        /// 根据键(节点)删除值(节点中的值)
        /// </summary>
        /// <param name="xmlfile">xml文件</param>
        /// <param name="key">键(节点)</param>
        public void DropXMLKeyandValue(string xmlfile,string key)
        {
            if (CheckXmlFileIsExists(ref xmlfile))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(xmlfile);
                dropxmlbykey(xmldoc.ChildNodes, key);  
                xmldoc.Save(xmlfile);
            }
 
        }
        /// <summary>
        /// RemoveAll clears the children and attributes of the first match, but the empty element
        /// itself stays in the document.
        /// </summary>
        private static bool dropxmlbykey(XmlNodeList nodelist, string key)
        {            
            for (int i = 0; i < nodelist.Count; i++)
            {
                if (nodelist.Item(i).Name.ToLower().Trim() == key.ToLower().Trim())
                {
                    nodelist.Item(i).RemoveAll();
                    return true;
                }
                else
                {
                    if (dropxmlbykey(nodelist[i].ChildNodes, key)) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the same table-then-child traversal as the other table overloads.
        /// </summary>
        private static bool dropxmlbykey(XmlNodeList nodelist,string table,string key)
        {
            for (int i = 0; i < nodelist.Count; i++)
            {
                if (nodelist.Item(i).Name.ToLower().Trim() == table.ToLower().Trim())
                    for(int j=0;j<nodelist.Item(i).ChildNodes.Count;j++)
                    {
                        if (nodelist.Item(i).ChildNodes[j].Name.ToLower().Trim() == key.ToLower().Trim())
                        {
                            nodelist.Item(i).ChildNodes[j].RemoveAll();
                            return true;
                        }
                        else
                        {
                            if (dropxmlbykey(nodelist.Item(i).ChildNodes[j].ChildNodes,table, key)) return true;
                        }
                    }
                else
                {
                    if (dropxmlbykey(nodelist[i].ChildNodes,table,key)) return true;
                }
            }
            return false;
        }
        public void RemoveXMLKeyandValue(string xmlfile, string Table, string key)
        {
            if (CheckXmlFileIsExists(ref xmlfile))
            {

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(xmlfile);
                dropxmlbykey(xmldoc.ChildNodes, Table, key);
                xmldoc.Save(xmlfile);
            }
        }


        /// <summary>
        /// A name that is not found as given is retried as BasePath plus "\" plus the name, for
        /// example "d:\wwwroot\aa" and "data.xml" give "d:\wwwroot\aa\data.xml". Through ref, the
        /// caller then loads and saves that resolved path.
        /// </summary>
        private bool CheckXmlFileIsExists(ref string XMLFile)
        {
            if (!File.Exists(XMLFile))
                XMLFile = BasePath + "\\" + XMLFile;
            return File.Exists(XMLFile);
        }
    }
}
