/*
 * Keeps an ordered list of strings and converts it to and from files and delimiter-joined text. It
 * builds on CollectionBase, whose OnValidate, OnInsert, OnSet and OnRemove hooks here reject
 * values whose runtime type is not string. The typed Add, Insert, Remove and indexer all funnel
 * through the inner List, so the hooks see every change. DelimitedText joins or splits using
 * Delimiter, which falls back to DefaultDelimiter when empty. LoadFromFile appends one item per
 * line and SaveToFile writes one line per item.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace RALROREL.Common.Utilities
{
    /// <summary>
    /// 类似于AIO的stringlist类
    /// </summary>
    public class GStrings : CollectionBase
    {
        /// <summary>
        /// Used by Delimiter whenever delimiter is empty; a comma unless reassigned.
        /// </summary>
        private string defaultDelimiter = ",";
        /// <summary>
        /// Only caches the text last built or assigned through DelimitedText; the list itself holds
        /// the data.
        /// </summary>
        private string delimitedText="";
        /// <summary>
        /// Empty means "use the default"; the Delimiter getter copies defaultDelimiter into this
        /// field on first read, so a later change to DefaultDelimiter no longer takes effect.
        /// </summary>
        private string delimiter="";

        /// <summary>
        /// 增加记录
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int Add(string value)
        {
            // List.Add runs OnValidate and OnInsert before storing, and returns the new item's
            // index.
            return (List.Add(value));
        }

        /// <summary>
        /// 是否包含
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Contains(string value)
        {
            return (List.Contains(value));
        }
        /// <summary>
        /// 返回整数值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int IndexOf(string value)
        {
            return (List.IndexOf(value));
        }


        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        public void Insert(int index, string value)
        {
            List.Insert(index, value);
        }
        /// <summary>
        /// 数据导入
        /// </summary>
        /// <param name="filename"></param>
        public void LoadFromFile(string filename)
        {
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    String line;
                    // Lines are appended after any existing items because the list is not cleared
                    // first; an empty file adds nothing.
                    while ((line = sr.ReadLine()) != null)
                    {
                        this.Add(line);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 插入事件类型验证
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        protected override void OnInsert(int index, Object value)
        {
            // The type must be exactly string; a null value makes GetType throw
            // NullReferenceException instead of this ArgumentException.
            if (value.GetType() != typeof(string))
            {
                throw new ArgumentException("value 参数应为 string 类型.", "value");
            }
        }

        /// <summary>
        /// 删除事件类型验证
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        protected override void OnRemove(int index, Object value)
        {
            if (value.GetType() != typeof(string))
            {
                throw new ArgumentException("value 参数应为 string 类型.", "value");
            }

        }

        /// <summary>
        /// 设置事件类型验证
        /// </summary>
        /// <param name="index"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnSet(int index, Object oldValue, Object newValue)
        {
            if (newValue.GetType() != typeof(string))
            {
                throw new ArgumentException("value 参数应为 string 类型.", "newValue");
            }

        }

        /// <summary>
        /// CollectionBase calls OnValidate before OnInsert, OnSet or OnRemove, so on those paths
        /// the same string check runs twice.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            if (value.GetType() != typeof(string))
            {
                throw new ArgumentException("value 参数应为 string 类型.");
            }
        }

        public void Remove(string value)
        {
            // Only the first item equal to value is removed.
            List.Remove(value);
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="filename"> </param>
        /// <param name="overwrite"> </param>
        public void SaveToFile(string filename, bool overwrite)
        {
            // With overwrite false, an existing file raises a plain Exception before anything is
            // opened; with overwrite true, File.CreateText truncates it.
            if (File.Exists(filename) && (!overwrite))
            {
                throw new Exception("文件已存在！");
            }
            StreamWriter sw = null;
            try
            {
                sw = File.CreateText(filename);
                for (int i = 0; i < this.Count; i++)
                {
                    sw.WriteLine(this[i]);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closing in finally flushes and releases the file even when a write throws
                // partway.
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// 存取默认分隔符
        /// </summary>
        public string DefaultDelimiter
        {
            get { return defaultDelimiter; }
            set
            {
                defaultDelimiter = value;
            }
        }

        /// <summary>
        /// 根据分隔符转换为字符串
        /// </summary>
        public string DelimitedText
        {
            get
            {
                // Rebuilt on every read: each item gets the delimiter appended, then the last
                // delimiter is cut off, so the items a and b with ',' give "a,b".
                delimitedText="";
                string tmpDelimiter = this.Delimiter;
                foreach (string strLine in this)
                {
                    delimitedText= delimitedText + strLine + tmpDelimiter;
                }
                // Guards the trim for an empty list; a list holding one empty string also ends up
                // as "".
                if (delimitedText != "")
                {
                    delimitedText = delimitedText.Substring(0, delimitedText.Length - tmpDelimiter.Length);
                }

                return delimitedText;
            }

            set
            {
                delimitedText = value;
                // Assignment replaces the whole list, not just appends to it.
                this.Clear();
                // Regex.Escape makes the delimiter match literally, so '.' or '|' split as plain
                // characters; empty text still yields one empty item, and "a,,b" yields three
                // items.
                Regex splitWord = new Regex(Regex.Escape(this.Delimiter));
                foreach (string s in splitWord.Split(delimitedText))
                {
                    Add(s);
                }
            }
        }

        /// <summary>
        /// 使用分隔符
        /// </summary>
        public string Delimiter
        {
            get
            {
                // Setting Delimiter to "" brings back the current default on the next read.
                if (delimiter == string.Empty)
                {
                    delimiter = this.defaultDelimiter;
                }
                return delimiter;
            }
            set
            {
                delimiter = value;
            }

        }

        /// <summary>
        /// 下标索引取指定值
        /// </summary>
        public string this[int index]
        {
            get
            {
                // The cast holds because the hooks only admit strings.
                return ((string)List[index]);
            }
            set
            {
                List[index] = value;
            }
        }

    }
}
