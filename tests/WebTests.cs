/*
 * Hosts a tiny ASP.NET site in its own application domain and drives it with in-memory requests to
 * test the library's cookie, script-writing, redirect and file-lookup helpers. WebTests lazily
 * builds the site folder once: it copies both DLLs into bin and writes t.aspx, web.config and
 * data.xml there, then creates WebTestHost through ApplicationHost. Each request goes to t.aspx
 * with a query whose do value picks a case in WebTestPage.Handle. The host captures the rendered
 * body and the response headers and returns both across the domain boundary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using RALROREL.Common;
using RALROREL.Common.Utilities;
using Xunit;

// The code behind the one test page, t.aspx: what it does is picked by ?do=.
public static class WebTestPage
{
    /// <summary>
    /// Called from t.aspx's OnLoad for every request. A missing or unknown do value writes nothing
    /// extra.
    /// </summary>
    public static void Handle(Page page)
    {
        var q = page.Request.QueryString;
        switch (q["do"])
        {
            case "setcookie": StringUtil.SetCookie("user", q["v"]); break;
            case "getcookie":
                page.Response.Write("[" + StringUtil.GetCookie("user") + "]");
                // The second read happens in the same request as the clear, and the fact expects
                // it to come back empty.
                StringUtil.ClearCookie("user");
                page.Response.Write("[" + StringUtil.GetCookie("user") + "]");
                break;
            case "clearall":
                StringUtil.ClearCookie();
                page.Response.Write("[" + StringUtil.GetCookie("user") + "]");
                break;
            case "show": WebPage.Show(page, "saved \"ok\""); break;
            case "showredirect": WebPage.ShowAndRedirect(page, "done", "list.aspx"); break;
            case "redirect": WebPage.Redirect(page, "home.aspx"); break;
            case "script": WebPage.ResponseScript(page, "init();"); break;
            case "confirm":
                // ShowConfirm acts on a control, so a button is added to the page's form to be
                // rendered with its onclick.
                var button = new Button { ID = "del" };
                page.Form.Controls.Add(button);
                WebPage.ShowConfirm(button, "delete?");
                break;
            case "write":
                WebPage.ShowModalDialog("a.aspx");
                WebPage.ShowModalDialog("b.aspx", 1, 2, 3, 4);
                WebPage.ShowModalDialog("c.aspx", 1, 2, 3, 4, "Yes", "No", "No", "Yes");
                WebPage.Redirect("d.aspx", "no", "yes", "auto");
                WebPage.Reload();
                WebPage.CloseWindow();
                WebPage.OPenWindow("e.aspx");
                WebPage.OPenWindow("f.aspx", "width=9");
                WebPage.ShowMessage("m1");
                WebPage.ShowMessage("m2", "Closed()");
                WebPage.ShowMessage("m3", "Null");
                WebPage.ShowMessage("m4", "g.aspx");
                WebPage.OpenFullScreenWindow("h.aspx");
                // The last step is a write after every helper has run. When it shows up in the
                // output, none of the helpers ended the response.
                StringUtil.Instance.ShowPrintPreview("report.aspx?id=1");
                page.Response.Write("[returned]");
                break;
            case "goto": WebPage.Redirect("next.aspx"); break;
            case "xml":
                var xml = new XMLOperate("data.xml");
                page.Response.Write("[" + xml.GetXMLNodeText("/root/name") + "]");
                xml.SetXMLNodeText("/root/name", "changed");
                xml.save();
                // AppType.Web makes ConfigOperate read the site's own web.config, while data.xml,
                // given by bare name, resolves against the site root.
                page.Response.Write("[" + new ConfigOperate(AppType.Web).GetValue("Greeting") + "]");
                break;
        }
    }
}

// Lives in the ASP.NET application's domain and hands requests to HttpRuntime.
public class WebTestHost : MarshalByRefObject
{
    /// <summary>
    /// Worker request that feeds an optional Cookie header into the request and records the status
    /// and every response header as plain Name: value strings.
    /// </summary>
    class Request : SimpleWorkerRequest
    {
        readonly string _cookie;
        readonly ManualResetEvent _done = new ManualResetEvent(false);
        public readonly List<string> Headers = new List<string>();

        public Request(string page, string query, TextWriter output, string cookie) : base(page, query, output) { _cookie = cookie; }
        public override string GetKnownRequestHeader(int index) => index == HeaderCookie ? _cookie : base.GetKnownRequestHeader(index);
        public override void SendStatus(int statusCode, string statusDescription) => Headers.Add("Status: " + statusCode);
        public override void SendKnownResponseHeader(int index, string value) => Headers.Add(GetKnownResponseHeaderName(index) + ": " + value);
        public override void SendUnknownResponseHeader(string name, string value) => Headers.Add(name + ": " + value);
        /// <summary>
        /// ProcessRequest can return before the page finishes. This event is set only at the end of
        /// the request, and Get waits on it before reading the output.
        /// </summary>
        public override void EndOfRequest() { base.EndOfRequest(); _done.Set(); }
        public void Wait() => _done.WaitOne(60000);
    }

    /// <summary>
    /// Serves one request for t.aspx with the given query string and raw Cookie header. It waits up
    /// to 60 seconds for it to finish and returns the body text with the collected headers.
    /// </summary>
    public string Get(string query, string cookie, out string[] headers)
    {
        var output = new StringWriter();
        var request = new Request("t.aspx", query, output, cookie);
        HttpRuntime.ProcessRequest(request);
        request.Wait();
        headers = request.Headers.ToArray();
        return output.ToString();
    }
}

public class WebTests
{
    /// <summary>
    /// One site folder is shared by every fact in this class. data.xml is changed by the xml case
    /// and is not reset between facts.
    /// </summary>
    static readonly string Site = MRUpdaterTests.NewDir();
    /// <summary>
    /// The host is created once, on first use. ApplicationHost needs the host type's assembly in
    /// the site's bin folder, so the DLLs are copied before it is called.
    /// </summary>
    static readonly Lazy<WebTestHost> Host = new Lazy<WebTestHost>(() =>
    {
        Directory.CreateDirectory(Path.Combine(Site, "bin"));
        foreach (var f in new[] { "Tests.dll", "RALROREL.Common.dll" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(Site, "bin", f));
        File.WriteAllText(Path.Combine(Site, "t.aspx"), "<%@ Page Language=\"C#\" %><script runat=\"server\">protected override void OnLoad(EventArgs e) { WebTestPage.Handle(this); }</script><html><body><form runat=\"server\"></form></body></html>");
        File.WriteAllText(Path.Combine(Site, "web.config"), "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"Greeting\" value=\"hello\"/></appSettings></configuration>");
        File.WriteAllText(Path.Combine(Site, "data.xml"), "<root><name>first</name></root>");
        return (WebTestHost)ApplicationHost.CreateApplicationHost(typeof(WebTestHost), "/", Site);
    });

    static string Get(string query, string cookie = null)
    {
        string[] headers;
        return Host.Value.Get(query, cookie, out headers);
    }

    [Fact]
    public void CookieIsSentEncodedAndReadBackPlain()
    {
        string[] headers;
        // Both the cookie name and its value are encrypted: the name with DESMR1 and the value
        // with DESMR3, so the raw Set-Cookie pair can be rebuilt here.
        Host.Value.Get("do=setcookie&v=张三 42", null, out headers);
        var name = DES.Encrypt("user", DESType.DESMR1);
        var pair = name + "=" + DES.Encrypt("张三 42", DESType.DESMR3);
        Assert.Contains(headers, h => h.StartsWith("Set-Cookie: " + pair + ";"));
        // Sending the encrypted pair back reads it as plain text. ClearCookie then answers with an
        // empty value and an expiry date.
        Assert.Contains("[张三 42][]", Host.Value.Get("do=getcookie", pair, out headers));
        Assert.Contains(headers, h => h.StartsWith("Set-Cookie: " + name + "=;") && h.Contains("expires="));
        Assert.Contains("[][]", Get("do=getcookie"));

        // With no name, ClearCookie expires every cookie the request carried, including one this
        // library did not set.
        Assert.Contains("[]", Host.Value.Get("do=clearall", pair + "; other=1", out headers));
        foreach (var cookie in new[] { name, "other" })
            Assert.Contains(headers, h => h.StartsWith("Set-Cookie: " + cookie + "=;") && h.Contains("expires="));
    }

    [Fact]
    public void PageBoundHelpersPutTheirScriptIntoTheRenderedPage()
    {
        // Show escapes double quotes in the message inside an alert that is placed in the rendered
        // page.
        Assert.Contains("alert(\"saved \\\"ok\\\"\");</script>", Get("do=show"));
        Assert.Contains("alert('done');window.location.href='list.aspx'</script>", Get("do=showredirect"));
        Assert.Contains("top.location.href='home.aspx'</script>", Get("do=redirect"));
        Assert.Contains("<script language='javascript' defer>init();</script>", Get("do=script"));
        // The confirm script appears in the button's onclick, where ASP.NET renders the
        // apostrophes as numeric entities.
        Assert.Contains("onclick=\"return confirm(&#39;delete?&#39;);\"", Get("do=confirm"));
    }

    [Fact]
    public void ResponseHelpersWriteTheirScriptsAndPrintPreviewReturns()
    {
        // The order of the parts listed below is not checked; each must simply appear somewhere in
        // the one response.
        var page = Get("do=write");
        foreach (var part in new[] {
            "showModalDialog(\"a.aspx\"", "showModalDialog(\"b.aspx\",\"newwin\",\"dialogHeight: 1px; dialogWidth: 2px; dialogTop: 3px; dialogLeft: 4px;",
            "center: Yes; help: No; resizable: No; status: Yes;", "window.open(\"d.aspx\",\"\",\"toolbar=no,", "parent.contents.location.reload();",
            "window.close();</script>", "window.open('e.aspx','_blank','left=240", "window.open('f.aspx','_blank','width=9')",
            "alert(\"m1\");</script>", "alert(\"m2\");window.Closed();", "history.back();", "document.location=\"g.aspx\";",
            "url = \"h.aspx\";", "<body onLoad=\"OpenWin()\">", "window.open('report.aspx?id=1','_blank');", ".print();", "[returned]" })
            Assert.Contains(part, page);

        string[] headers;
        Host.Value.Get("do=goto", null, out headers);
        // Redirect with a single URL answers with a real 302 and a Location header, not a script.
        Assert.Contains("Status: 302", headers);
        Assert.Contains(headers, h => h.StartsWith("Location: ") && h.EndsWith("next.aspx"));
    }

    [Fact]
    public void SiteRelativeXmlAndWebConfigAreFound()
    {
        Assert.Contains("[first][hello]", Get("do=xml"));
        // save wrote the change to data.xml in the site folder on disk, not just to the copy in
        // memory.
        Assert.Contains("<name>changed</name>", File.ReadAllText(Path.Combine(Site, "data.xml")));
    }
}
