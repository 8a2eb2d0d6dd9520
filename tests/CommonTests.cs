/*
 * Exercises the RALROREL.Common library through xUnit facts, and any fact that needs files first
 * writes them into a fresh temp folder from MRUpdaterTests.NewDir. Code that reads the program's
 * own folder or the static SystemsBase fields runs inside InFolder. InFolder is loaded into a new
 * AppDomain rooted at that folder, so each such fact gets fresh static state and sees the
 * web.config it has just written. The remaining facts call the library directly and pin exact
 * outputs: config and XML edits, DES and hash results, paging figures, SQL text surgery, string
 * formatting and date differences.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using RALROREL.Common;
using RALROREL.Common.Utilities;
using Xunit;

// SystemsBase keeps its state in static fields: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs in an AppDomain whose ApplicationBase is a temp folder, as a program started from there.
public class InFolder : MarshalByRefObject
{
    /// <summary>
    /// Copies the test assembly and the library into dir, then starts a domain whose
    /// ApplicationBase is dir plus a trailing slash. It loads this class there and returns it.
    /// InFolder derives from MarshalByRefObject, so the caller holds a proxy, and each later call
    /// runs inside that domain against dir. Both DLLs must be copied first, or the new domain could
    /// not load this type from Tests.dll.
    /// </summary>
    public static InFolder Create(string dir)
    {
        foreach (var f in new[] { "Tests.dll", "RALROREL.Common.dll" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(dir, f));
        var domain = AppDomain.CreateDomain(dir, null, new AppDomainSetup { ApplicationBase = dir + "/" });
        return (InFolder)domain.CreateInstanceFromAndUnwrap(Path.Combine(dir, "Tests.dll"), typeof(InFolder).FullName);
    }

    /// <summary>
    /// Runs in the folder's domain, so the parameterless ConfigOperate locates the web.config in
    /// dir on its own. The returned array is app type, base path, the value before any write, both
    /// values after the writes, and then the removed key. For a key that does not exist, that last
    /// entry is an empty string.
    /// </summary>
    public string[] Settings()
    {
        var config = new ConfigOperate();
        string before = config.GetValue("k");
        config.SetValue("k", "new");
        config.SetValue("added", "1");
        string after = config.GetValue("k") + "," + config.GetValue("added");
        config.removeElement("added");
        return new[] { config.Apptype.ToString(), config.BasePath, before, after, config.GetValue("added") };
    }

    /// <summary>
    /// GetSystemInfo fills the static SystemsBase fields from the folder's config, and they are
    /// read back in the order the SystemInfo fact asserts.
    /// </summary>
    public string[] SystemInfo()
    {
        SystemsBase.GetSystemInfo();
        return new[] { SystemsBase.AppTitle, SystemsBase.UnitName, SystemsBase.AppLogo, SystemsBase.DebugType + "," + SystemsBase.IsUserVirthPath,
            SystemsBase.apptype.ToString(), SystemsBase.AppRunPath, SystemsBase.logfilename, SystemsBase.errlogfilename };
    }

    /// <summary>
    /// SetImageList must run before any GetImageIndex lookup. Each name is mapped to the index of
    /// the icon loaded for it.
    /// </summary>
    public int[] ImageIndexes(params string[] names)
    {
        SystemsBase.SetImageList();
        return names.Select(SystemsBase.GetImageIndex).ToArray();
    }

    /// <summary>
    /// Writes one plain line and one error line. SystemInfo must have run in this domain first so
    /// that the log file names are set.
    /// </summary>
    public void WriteLogs(string line)
    {
        Log.WriteLog(line);
        Log.WriteErrorLog("error " + line);
    }
}

public class CommonTests
{
    /// <summary>
    /// Writes a minimal web.config holding the given appSettings markup into dir and returns its
    /// full path.
    /// </summary>
    static string WebConfig(string dir, string settings)
    {
        var path = Path.Combine(dir, "web.config");
        File.WriteAllText(path, "<?xml version=\"1.0\"?><configuration><appSettings>" + settings + "</appSettings></configuration>");
        return path;
    }

    [Fact]
    public void ConfigOperateFindsItsConfigAndReadsWritesAndRemovesKeys()
    {
        // First part: a config found by location. In the folder's domain the app type reads as
        // Web, the base path is dir plus a slash, and a removed key reads back as an empty string.
        var dir = MRUpdaterTests.NewDir();
        WebConfig(dir, "<add key=\"k\" value=\"old\"/>");
        var r = InFolder.Create(dir).Settings();
        Assert.Equal(new[] { "Web", dir + "/", "old", "new,1", "" }, r);

        // Second part: instances built on explicit paths. A value set through one instance does
        // not show up in another instance built on a different file.
        var path = WebConfig(MRUpdaterTests.NewDir(), "<add key=\"k\" value=\"v\"/>");
        var byPath = new ConfigOperate(path);
        Assert.Equal("v", byPath.GetValue("k"));
        byPath.SetValue("k", "new");
        var other = new ConfigOperate(WebConfig(MRUpdaterTests.NewDir(), "<add key=\"k\" value=\"other\"/>"));
        Assert.Equal("new", byPath.GetValue("k"));
        Assert.Equal("other", other.GetValue("k"));
        Assert.Equal("", byPath.GetValue("missing"));

        // The file is overwritten with an empty configuration element after byPath was loaded.
        // SetValue still stores k, and a fresh reader on the same path sees v2.
        File.WriteAllText(path, "<configuration/>");
        byPath.SetValue("k", "v2");
        Assert.Equal("v2", new ConfigOperate(path).GetValue("k"));
    }

    [Fact]
    public void ConfigOperateReadsAndChangesValuesInAnyXmlFile()
    {
        var path = Path.Combine(MRUpdaterTests.NewDir(), "values.xml");
        // name occurs both at the top level and under db, so the one-argument lookup returns the
        // first match, top, while the parent-qualified lookup returns inner.
        File.WriteAllText(path, "<root><name>top</name><db><name>inner</name><pwd>x</pwd></db><other><pwd>y</pwd></other></root>");
        var config = new ConfigOperate(path);
        Assert.Equal("top", config.GetXMLValueforKey(path, "name"));
        Assert.Equal("inner", config.GetXMLValueforKey(path, "db", "name"));
        // A missing file yields an empty string rather than an exception. A bare file name still
        // reaches the same file.
        Assert.Equal("", config.GetXMLValueforKey(path + ".none", "name"));
        Assert.Equal("inner", config.GetXMLValueforKey("values.xml", "db", "name"));

        config.SetXMLValueForKey(path, "name", "top2");
        config.SetXMLValueForKey(path, "db", "name", "inner2");
        Assert.Equal("top2", ConfigOperate.GetXmlValueforKey(path, "name"));
        Assert.Equal("inner2", config.GetXMLValueforKey(path, "db", "name"));

        // The final markup shows that Drop and Remove empty the element's text but leave the
        // element itself in place.
        config.DropXMLKeyandValue(path, "name");
        config.RemoveXMLKeyandValue(path, "other", "pwd");
        Assert.Equal("<root><name></name><db><name>inner2</name><pwd>x</pwd></db><other><pwd></pwd></other></root>",
            new XMLOperate(path).DocumentXml);
    }

    [Fact]
    public void XmlOperateEditsAndSavesADocument()
    {
        var path = Path.Combine(MRUpdaterTests.NewDir(), "doc.xml");
        File.WriteAllText(path, "<root><item id=\"1\">one</item><box><k>v</k></box></root>");
        // Edits an attribute, a node's text and a node's inner XML. It saves once and reloads to
        // prove that all three reached the file.
        var xml = new XMLOperate(path);
        Assert.Equal("1", xml.GetAttribute("/root/item", "id"));
        xml.SetAttribute("/root/item", "id", "2");
        xml.SetXMLNodeText("/root/item", "two");
        xml.SetXMLNodeXml("/root/box", "<k>w</k>");
        xml.save();
        var again = new XMLOperate(path);
        Assert.Equal("2", again.GetAttribute("/root/item", "id"));
        Assert.Equal("two", again.GetXMLNodeText("/root/item"));
        Assert.Equal("<k>w</k>", again.GetXMLNodeXml("/root/box"));

#pragma warning disable 612
        Assert.Equal("w", XMLOperate.GetXMLValueforKey(path, "box", "k"));
        // k exists only under box, so setting it by bare name changes that same element, first to
        // z and then through the qualified call to q. Both drops afterwards leave empty elements.
        XMLOperate.SetXMLValueforKey(path, "k", "z");
        Assert.Equal("z", XMLOperate.GetXMLValueforKey(path, "k"));
        XMLOperate.SetXMLValueforKey(path, "box", "k", "q");
        XMLOperate.DropXMLKeyAndValue(path, "item");
        XMLOperate.DropXMLKeyAndValue(path, "box", "k");
        Assert.Equal("<root><item></item><box><k></k></box></root>", new XMLOperate(path).DocumentXml);
#pragma warning restore 612
    }

    [Fact]
    public void SystemSettingsAreReadAtStartWithUnitNameDecoded()
    {
        var dir = MRUpdaterTests.NewDir();
        // UnitName is stored DES-encrypted with DESMR1. The fact expects SystemsBase to decrypt
        // it, while the title is stored and read back as plain text.
        WebConfig(dir, "<add key=\"ApplicationTitle\" value=\"办公系统\"/><add key=\"UnitName\" value=\"" + DES.Encrypt("某某单位", DESType.DESMR1) +
            "\"/><add key=\"DebugType\" value=\"True\"/><add key=\"IsUserVirthPath\" value=\"true\"/>");
        var r = InFolder.Create(dir).SystemInfo();
        // AppLogo comes out as a fixed path. DebugType is given as True in the config but reads
        // False, whereas IsUserVirthPath is given as true and reads True.
        Assert.Equal(new[] { "办公系统", "某某单位", "/res/icon/logo.png", "False,True", "Web", dir + "/" }, r.Take(6));
        // The log name starts with the base path and then log followed by a backslash. The error
        // log name is the same name with .log replaced by Error.log.
        Assert.StartsWith(dir + "/log\\", r[6]);
        Assert.Equal(r[6].Replace(".log", "Error.log"), r[7]);
        Assert.True(Directory.Exists(Path.Combine(dir, "log")));
    }

    [Fact]
    public void FileTypeIconsAreLoadedAndLookedUpByExtensionOrFolderWord()
    {
        var dir = MRUpdaterTests.NewDir();
        WebConfig(dir, "<add key=\"ApplicationTitle\" value=\"t\"/>");
        var icons = Path.Combine(dir, "FileTypeICO");
        Directory.CreateDirectory(icons);
        // The one icon shipped beside the tests is copied under two names, so that the pdf and
        // Directory entries occupy different slots in the image list.
        var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FileTypeICO", "Directory.ico");
        File.Copy(shipped, Path.Combine(icons, "Directory.ico"));
        File.Copy(shipped, Path.Combine(icons, "pdf.ico"));
        var folder = InFolder.Create(dir);
        folder.SystemInfo();
        // a.b.PDF resolves by its last extension, case-insensitively, to the pdf icon. The two
        // folder words share the Directory icon. A name with no extension and a name that is only
        // .pdf both fall back to index 0.
        var r = folder.ImageIndexes("a.b.PDF", "目录", "文件夹", "noext", ".pdf");
        Assert.NotEqual(r[0], r[1]);
        Assert.Equal(new[] { r[1], r[1], 0, 0 }, r.Skip(1));
    }

    [Fact]
    public void LogAppendsTimeStampedLinesUnderTheLogFolder()
    {
        var dir = MRUpdaterTests.NewDir();
        WebConfig(dir, "<add key=\"ApplicationTitle\" value=\"t\"/>");
        var folder = InFolder.Create(dir);
        folder.SystemInfo();
        folder.WriteLogs("one");
        folder.WriteLogs("two");
        var logs = Directory.GetFiles(Path.Combine(dir, "log")).OrderBy(f => f.Length).Select(File.ReadAllLines).ToArray();
        Assert.Equal(2, logs.Length);
        Assert.EndsWith(">>>two", logs[0][1]);
        Assert.EndsWith(">>>error one", logs[1][0]);
        // Each line is a timestamp, then >>>, then the text. The part before >>> must parse as a
        // DateTime.
        Assert.True(DateTime.TryParse(logs[0][0].Substring(0, logs[0][0].IndexOf(">>>")), out _));
    }

    [Fact]
    public void DesEncodesBothWaysAndHashes()
    {
        // DESMR1 and DESMR3 both decrypt back to the input, including Chinese text, spaces and a
        // hyphen, and their outputs differ for the same input.
        foreach (var type in new[] { DESType.DESMR1, DESType.DESMR3 })
            Assert.Equal("单位 Unit-9", DES.Decrypt(DES.Encrypt("单位 Unit-9", type), type));
        Assert.NotEqual(DES.Encrypt("abc", DESType.DESMR1), DES.Encrypt("abc", DESType.DESMR3));
        // With DESMR2, Encrypt followed by Decrypt does not give the input back, and this fact
        // holds that behaviour.
        Assert.NotEqual("abc", DES.Decrypt(DES.Encrypt("abc", DESType.DESMR2), DESType.DESMR2));
        // A numeric type 7 that matches no mode makes Decrypt return a fixed message string
        // instead of throwing.
        Assert.Equal("无法解密", DES.Decrypt("0041", 7));
        // The DESMD5 and DESSHA1 modes of Encrypt give strings of fixed length, 128 and 160
        // characters, and different inputs give different strings.
        Assert.Equal(128, DES.Encrypt("abc", DESType.DESMD5).Length);
        Assert.NotEqual(DES.Encrypt("abc", DESType.DESMD5), DES.Encrypt("abd", DESType.DESMD5));
        Assert.Equal(160, DES.Encrypt("abc", DESType.DESSHA1).Length);

        var des = new DES();
        // md5 and sha1 return uppercase hex digests. These match the standard MD5 and SHA-1
        // digests of abc, and the file digest of a file holding abc matches the string digest.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", des.md5("abc"));
        Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", des.sha1("abc"));
        var file = Path.Combine(MRUpdaterTests.NewDir(), "f");
        File.WriteAllText(file, "abc");
        Assert.Equal(des.md5("abc"), des.GetMD5WithFilePath(file));
        Assert.Equal("cba", DES.Reverse("abc"));
        // StringSelected trims the input and turns percent, apostrophe and hyphen into numeric
        // HTML entities. StringBackSelected reverses exactly those three.
        Assert.Equal("a&#37;&#39;&#45;", DES.StringSelected(" a%'- "));
        Assert.Equal("a%'-", DES.StringBackSelected("a&#37;&#39;&#45;"));
        // StringUtil's Encrypt gives sixteen dash-separated hex byte pairs, a different value from
        // md5 of the same text.
        Assert.Equal("CE-14-73-CF-80-C6-B3-FD-A8-E3-DF-C0-06-AD-C3-15", StringUtil.Instance.Encrypt("abc"));
    }

    [Fact]
    public void PageArgsGivesRangesPagesAndBlocks()
    {
        // The asserted figures agree with 20 records per page. Page 3 starts at record (3-1)*20 =
        // 40 and ends at 60. 45 records need ceil(45/20) = 3 pages, and page 3 lies in the first
        // block, which starts at page 1.
        var page = new PageArgs { CurrentPageIndex = 3, TotalRecordCount = 45 };
        Assert.Equal(new[] { 40, 60, 3, 1 }, new[] { page.StartRecordNo, page.EndRecordNo, page.TotalPage, page.StartPage });
        page.TotalRecordCount = 0;
        // A page index of 0 is raised to 1. With no records, the start record and the page count
        // are both 0.
        page.CurrentPageIndex = 0;
        Assert.Equal(new[] { 1, 0, 0 }, new[] { page.CurrentPageIndex, page.StartRecordNo, page.TotalPage });
        // Pages are grouped in blocks of 100. Both 150 and 200 fall in the block that begins at
        // 101, so 200 counts as the last page of that block, not the first page of the next.
        page.CurrentPageIndex = 150;
        Assert.Equal(101, page.StartPage);
        page.CurrentPageIndex = 200;
        Assert.Equal(101, page.StartPage);
        // TotalPage divides by RecordCountPerPage, so a per-page count of 0 throws
        // DivideByZeroException when TotalPage is read.
        page.RecordCountPerPage = 0;
        Assert.Throws<DivideByZeroException>(() => page.TotalPage);
    }

    /// <summary>
    /// Subclass that reaches Process's protected helpers. Run calls them in order, and Done records
    /// that order.
    /// </summary>
    class Worker : RALROREL.Common.Process
    {
        public string Done = "";
        public void Run()
        {
            // Both ExecuteMrMethod overloads run their delegate before returning, which appends a
            // then b. The thread appends c only after StartThread, and Join makes it finish before
            // EndThread.
            ExecuteMrMethod(() => Done += "a");
            ExecuteMrMethod("b", name => Done += name);
            Mrthread = new System.Threading.Thread(() => Done += "c");
            StartThread();
            Mrthread.Join();
            EndThread();
        }
    }

    [Fact]
    public void ProcessRunsCommandsKillsByNameAndTimes()
    {
        var dir = MRUpdaterTests.NewDir();
        var mark = Path.Combine(dir, "mark");
        // With wait set to true, RunDos returns only after the shell has written the mark file, so
        // the file can be read at once.
        RALROREL.Common.Process.RunDos("/bin/sh", "-c \"echo ran > '" + mark + "'\"", System.Diagnostics.ProcessWindowStyle.Hidden, true);
        Assert.Equal("ran", File.ReadAllText(mark).Trim());
        RALROREL.Common.Process.RunDos("/bin/sh", "-c \"echo again > '" + mark + "2'\"", false);
        // The overload that does not wait can return before the shell runs, so the fact polls for
        // up to 5 seconds, 50 times 100 ms.
        for (int i = 0; i < 50 && !File.Exists(mark + "2"); i++) System.Threading.Thread.Sleep(100);
        Assert.True(File.Exists(mark + "2"));

        // The sleep binary is copied under a unique random name so that KillNowRunApp, which
        // matches by process name, can hit only this one process.
        var name = "mrk" + Guid.NewGuid().ToString("N").Substring(0, 8);
        File.Copy("/bin/sleep", Path.Combine(dir, name));
        System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(dir, name)).WaitForExit();
        var sleeper = System.Diagnostics.Process.Start(Path.Combine(dir, name), "60");
        RALROREL.Common.Process.KillNowRunApp(name);
        Assert.True(sleeper.WaitForExit(5000));

        // GetRunTime reads the static MRStopWatch and formats its elapsed time as digits followed
        // by ms.
        RALROREL.Common.Process.MRStopWatch = System.Diagnostics.Stopwatch.StartNew();
        Assert.Matches("^[0-9]+ms$", RALROREL.Common.Process.GetRunTime());
        var worker = new Worker();
        worker.Run();
        Assert.Equal("abc", worker.Done);
    }

    [Fact]
    public void EnumTextsListReadAndParse()
    {
        // GetEnumList yields DictionaryEntry items whose keys are the AppType integer values and
        // whose values are their display texts.
        var list = EnumEx.Instance.GetEnumList(typeof(AppType)).Cast<DictionaryEntry>().ToList();
        Assert.Equal(new object[] { 0, 1, 2 }, list.Select(e => e.Key));
        Assert.Equal("Web应用程序", list[1].Value);
        Assert.Equal("MRDESTREE", EnumEx.Instance.GetEnumText(DESType.DESMR3));
        // Parse maps a display text back to its member. Matching sha1 to DESSHA1 needs the
        // ignore-case flag; without it Parse returns null, and a non-enum type throws
        // ArgumentException.
        Assert.Equal(AppType.Web, EnumEx.Instance.Parse(typeof(AppType), "Web应用程序"));
        Assert.Equal(DESType.DESSHA1, EnumEx.Instance.Parse(typeof(DESType), "sha1", true));
        Assert.Null(EnumEx.Instance.Parse(typeof(DESType), "sha1"));
        Assert.Throws<ArgumentException>(() => EnumEx.Instance.Parse(typeof(string), "x"));
    }

    [Fact]
    public void GStringsEditsJoinsSplitsAndUsesFiles()
    {
        var list = new GStrings();
        list.Add("a");
        list.Add("b");
        // A new list joins with a comma. Setting Delimiter or DefaultDelimiter changes both how
        // DelimitedText joins and how it splits.
        Assert.Equal("a,b", list.DelimitedText);
        list.Insert(1, "x");
        Assert.Equal(1, list.IndexOf("x"));
        list.Remove("x");
        Assert.False(list.Contains("x"));
        list.Delimiter = ";";
        Assert.Equal("a;b", list.DelimitedText);
        list.DelimitedText = "p;q;r";
        Assert.Equal(new[] { "p", "q", "r" }, list.Cast<string>());
        var semicolons = new GStrings { DefaultDelimiter = ";" };
        semicolons.DelimitedText = "a;b";
        Assert.Equal("a;b", semicolons.DelimitedText);
        // Through the non-generic IList interface, adding anything that is not a string throws
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => ((IList)list).Add(1));

        var file = Path.Combine(MRUpdaterTests.NewDir(), "list.txt");
        list.SaveToFile(file, false);
        // With false as the second argument, saving to a file that already exists throws a plain
        // Exception.
        Assert.Throws<Exception>(() => list.SaveToFile(file, false));
        var loaded = new GStrings();
        loaded.LoadFromFile(file);
        // The loaded list joins with the default comma, whatever delimiter was in use when the
        // list was saved.
        Assert.Equal("p,q,r", loaded.DelimitedText);
    }

    [Fact]
    public void SqlParseTakesStatementsApart()
    {
        var sql = SqlParse.Instance;
        // Table prefixes and as-aliases are stripped and every name is uppercased. The empty field
        // after the trailing comma is dropped.
        Assert.Equal("ID,N,X", sql.GetClearedFileds(" a.id, name as n, x ,"));
        string field = null;
        // GetOrderField returns 1 for a descending first order field and 0 otherwise, and puts
        // that field's name, lowercased, into the ref argument.
        Assert.Equal(1, sql.GetOrderField("select * from t order by name desc, id", ref field));
        Assert.Equal("name", field);
        Assert.Equal(0, sql.GetOrderField("select * from t ORDER BY Id", ref field));
        Assert.Equal("id", field);
        const string query = "SELECT Id, Name FROM T WHERE Name='Bob' ORDER BY Id DESC";
        Assert.Equal(" ORDER BY Id DESC", sql.GetOrderString(query));
        Assert.Equal(" Id, Name", sql.GetSelectFields(query));
        // The count query wraps the statement with its ORDER BY removed in a derived table named
        // TB_Temp. The field list is kept as written.
        Assert.Equal("Select count(*) from (SELECT Id, Name FROM T WHERE Name='Bob') TB_Temp", sql.GetTotalCountStrBySQL(query));
        Assert.Equal("Select count(*) from (SELECT * FROM T WHERE Name='Bob') TB_Temp", sql.GetTotalCountStrBySQL("SELECT * FROM T WHERE Name='Bob'"));
        Assert.Equal("SELECT Id, Name FROM T WHERE Name='Bob'", sql.RemoveOrderBy(query));
        // A statement with no ORDER BY comes back unchanged.
        Assert.Equal("SELECT 1", sql.RemoveOrderBy("SELECT 1"));
    }

    /// <summary>
    /// Plain model whose four property types exercise FillDataToModelObj's conversions.
    /// </summary>
    public class Model
    {
        public int Count { get; set; }
        public DateTime When { get; set; }
        public bool Flag { get; set; }
        public string Name { get; set; }
    }

    [Fact]
    public void StringUtilFormatsCountsAndFillsModels()
    {
        var s = StringUtil.Instance;
        Assert.Equal("a;b", s.AppandStringBySeparator(" a ", " b ", ";"));
        // Both parts are trimmed before joining. A second part that is blank once trimmed is left
        // out, along with the separator.
        Assert.Equal("a", s.AppandStringBySeparator("a", "  ", ";"));
        Assert.Equal("星期五", StringUtil.ConvertDayOfWeek(new DateTime(2026, 12, 18)));
        Assert.Equal("星期日", StringUtil.ConvertDayOfWeek("2026-12-20"));
        // Text that is not a date gives back an error message that contains the input, instead of
        // throwing.
        Assert.Equal("输入的日期x格式错误", StringUtil.ConvertDayOfWeek("x"));
        Assert.Equal("Friday", StringUtil.ConvertDayOfWeekToZh("2026-12-18", "en"));
        Assert.Equal("2026-01-05", StringUtil.Formatdatetime("2026/1/5 13:00"));
        Assert.Equal("NULL", StringUtil.Formatdatetime(""));
        Assert.Equal("05.01", StringUtil.Formatdatetime("2026/1/5", "dd.MM"));
        // Spaces become non-breaking entities, angle brackets are escaped and a newline becomes a
        // br tag. With a length of 3, the output is the first three characters plus an ellipsis.
        Assert.Equal("a&nbsp;&nbsp;&lt;b&gt;<br>", StringUtil.FormatString("a <b>\n"));
        Assert.Equal("abc...", StringUtil.FormatString("abcdef", 3));
        Assert.Equal("ab", StringUtil.Get_SafeStr(" a':\"b "));
        // inHTML and outHTML give identical output: the ampersand, angle brackets and double quote
        // are escaped, the carriage return is kept and the newline becomes br.
        foreach (var html in new[] { StringUtil.inHTML("&<i>\"\r\n"), StringUtil.outHTML("&<i>\"\r\n") })
            Assert.Equal("&amp;&lt;i&gt;&quot;\r<br>", html);
        Assert.Equal("x", StringUtil.Formatoldstrtonewstr("a", "x", "a"));
        // abababa holds ab three times without overlap, and all three counting methods agree on 3.
        foreach (var type in new[] { "for", "replace", "split" })
            Assert.Equal(3, StringUtil.GetCountByAppointString("abababa", "ab", type));
        // Error codes: -3 for null source text, -1 when the pattern is longer than the text, and
        // -2 when both are empty.
        Assert.Equal(new[] { -3, -1, -2 }, new[] { StringUtil.GetCountByAppointString(null, "a", "for"),
            StringUtil.GetCountByAppointString("a", "ab", "for"), StringUtil.GetCountByAppointString("", "", "for") });
        // Amounts are written in uppercase Chinese numerals with yuan, jiao and fen units. A run
        // of zeros, even across the hundred-million group in 100000005, becomes a single zero
        // numeral, and an amount below one yuan starts with the zero numeral.
        Assert.Equal("壹佰贰拾叁元肆角伍分整", StringUtil.MoneyLowToUp(123.45m));
        Assert.Equal("壹千零伍元整", StringUtil.MoneyLowToUp(1005m));
        Assert.Equal("贰拾元整", StringUtil.MoneyLowToUp(20m));
        Assert.Equal("零元伍角整", StringUtil.MoneyLowToUp(0.5m));
        Assert.Equal("壹亿零伍元整", StringUtil.MoneyLowToUp(100000005m));
        Assert.Equal("", s.CStr(DBNull.Value));
        Assert.Equal("1", s.Trim(" 1 "));
        Assert.True(s.IsNullOrEmpty("  "));
        Assert.False(s.IsNullOrEmpty("a"));
        // The current time comes out as six numbers joined by hyphens.
        Assert.Matches("^[0-9]+(-[0-9]+){5}$", StringUtil.GetNowTimestoString());

        var xml = Path.Combine(MRUpdaterTests.NewDir(), "n.xml");
        File.WriteAllText(xml, "<r><n>1</n><m><n>2</n></m></r>");
        // GetXMLNodes matches by element name at any depth, so both n elements count.
        Assert.Equal(2, s.GetXMLNodes(xml, "n").Count);

        var model = new Model();
        // Each string is converted to the property's type, trimming first, so " 12 " becomes 12.
        // An int assigned to a string property becomes its text, and an unknown property name is
        // ignored without throwing.
        s.FillDataToModelObj(model, "Count", " 12 ");
        s.FillDataToModelObj(model, "When", "2026-12-18");
        s.FillDataToModelObj(model, "Flag", "True");
        s.FillDataToModelObj(model, "Name", 5);
        s.FillDataToModelObj(model, "Missing", 5);
        Assert.Equal(12, model.Count);
        Assert.Equal(new DateTime(2026, 12, 18), model.When);
        Assert.True(model.Flag);
        Assert.Equal("5", model.Name);
        // Text that cannot be converted yields a fallback per type: 0 for Int32, 1900-01-01 for
        // DateTime, false for Boolean.
        Assert.Equal(0, s.GetValidateData(TypeCode.Int32, "x"));
        Assert.Equal(new DateTime(1900, 1, 1), s.GetValidateData(TypeCode.DateTime, "x"));
        Assert.Equal(false, s.GetValidateData(TypeCode.Boolean, ""));
    }

    [Fact]
    public void DateDifferencesInSpansAndCalendarUnits()
    {
        // The two-string overload returns the first date minus the second as a TimeSpan:
        // 2026-02-01 minus 2026-01-01 is 31 days.
        Assert.Equal(TimeSpan.FromDays(31), dateTimeDiff.toResult("2026-02-01", "2026-01-01"));
        var a = new DateTime(2024, 11, 20);
        var b = new DateTime(2026, 2, 10);
        // From 2024-11-20 to 2026-02-10 the expected figures are 1 year 3 months, 1 whole year, 15
        // months and 447 days. The day count is 365 up to 2025-11-20 plus 30, 31 and 21 days to
        // 2026-02-10.
        Assert.Equal(new[] { 1, 3 }, dateTimeDiff.toResult(b, a, diffResultFormat.yymm));
        Assert.Equal(new[] { 1 }, dateTimeDiff.toResult(a, b, diffResultFormat.yy));
        Assert.Equal(new[] { 15 }, dateTimeDiff.toResult("2024-11-20", "2026-02-10", diffResultFormat.mm));
        Assert.Equal(new[] { 447 }, dateTimeDiff.toResult(a, b, diffResultFormat.dd));
        // An unparsable date string throws a plain Exception that carries a fixed message. This
        // happens in either argument position.
        Assert.Equal("字符串参数不正确!", Assert.Throws<Exception>(() => dateTimeDiff.toResult("bad", "2026-01-01")).Message);
        Assert.Throws<Exception>(() => dateTimeDiff.toResult("2026-01-01", "bad", diffResultFormat.dd));
    }
}
