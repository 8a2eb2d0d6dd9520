/*
 * Static helpers that push JavaScript to the browser for alerts, confirms, redirects and popup
 * windows. Methods that take a Page register a startup script through ClientScript; all the others
 * write script text straight into HttpContext.Current.Response. Message, URL and option strings
 * pass through HttpUtility.JavaScriptStringEncode before they go inside quoted JavaScript
 * literals. The Page-based helpers all use type Page and key "message", and since ClientScript
 * keeps one startup script per type and key, only the first of them called in a request is
 * emitted.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RALROREL.Common
{
	public class WebPage
	{
		//提示消息
		public static void Show(Page page,string msg)
		{
			// A null msg throws here on ToString. The encoded text sits inside a double-quoted
			// JavaScript literal.
			page.ClientScript.RegisterStartupScript(typeof(Page), "message","<script language='javascript' defer>alert(\"" + HttpUtility.JavaScriptStringEncode(msg.ToString()) + "\");</script>");	
		}
		//执行操作前给出提示
		public static void ShowConfirm(WebControl Control,string msg)
		{
			// Returning confirm's result from onclick cancels the click, and so any postback, when
			// the user picks Cancel.
			Control.Attributes.Add ("onclick","return confirm('"+HttpUtility.JavaScriptStringEncode(msg)+"');");
		}
		//提示信息，并转向
		public static void ShowAndRedirect(Page page,string msg,string url)
		{
			System.Text.StringBuilder Builder=new System.Text.StringBuilder();
			Builder.Append("<script language='javascript' defer>");
			// alert blocks, so the page navigates only after the user closes the message.
			Builder.AppendFormat("alert('{0}');",HttpUtility.JavaScriptStringEncode(msg));
			Builder.AppendFormat("window.location.href='{0}'",HttpUtility.JavaScriptStringEncode(url));
			Builder.Append("</script>");
			page.ClientScript.RegisterStartupScript(typeof(Page), "message",Builder.ToString());	
		}
        public static void Redirect(Page page, string url)
        {
            System.Text.StringBuilder Builder = new System.Text.StringBuilder();
            Builder.Append("<script language='javascript' defer>");
            // top.location replaces the whole top-level window even from inside a frame, unlike
            // ShowAndRedirect, which moves only the current window.
            Builder.AppendFormat("top.location.href='{0}'", HttpUtility.JavaScriptStringEncode(url));
            Builder.Append("</script>");
            page.ClientScript.RegisterStartupScript(typeof(Page), "message", Builder.ToString());
        }
		//客户端js脚本
		public static void ResponseScript(Page page,string script)
		{
			// The script is inserted verbatim between the tags, so it must be complete JavaScript
			// without its own script tags.
			page.ClientScript.RegisterStartupScript(typeof(Page), "message","<script language='javascript' defer>"+script+"</script>");	
		}

		/// <summary>
		/// 模式对话窗打开指定文件path+filename
		/// </summary>
		public static void ShowModalDialog(string url)
		{
			string str;
			// Opens a fixed 250 by 200 pixel dialog at top 300, left 400.
			str = "<script>window.showModalDialog(\"" + HttpUtility.JavaScriptStringEncode(url) + "\",\"newwin\",\"dialogHeight: 250px; dialogWidth: 200px; dialogTop: 300px; dialogLeft: 400px; edge: Raised; No: Yes; help: Yes; resizable: No; status: No;\");</script>";
			System.Web.HttpContext.Current.Response.Write(str);
		}
		/// <summary>
		/// 模式对话窗打开指定文件path+filename
		/// </summary>
		public static void ShowModalDialog(string url,int dialogheight,int dialogwidth,int tialogtop,int dialogleft)
		{
			string str;
			// Same as the overload above, but with size and position in pixels given by the
			// caller, and center: Yes added.
			str = "<script>window.showModalDialog(\"" + HttpUtility.JavaScriptStringEncode(url) + "\",\"newwin\",\"dialogHeight: " +  dialogheight.ToString() + "px; dialogWidth: " + dialogwidth.ToString() + "px; dialogTop: " + tialogtop.ToString() + "px; dialogLeft: " + dialogleft.ToString() + "px; edge: Raised; center: Yes; help: Yes; resizable: No; status: No;\");</script>";
			System.Web.HttpContext.Current.Response.Write(str);
		}

		/// <summary>
		/// 模式对话窗打开
		/// </summary>
		public static void ShowModalDialog(string url,int dialogheight,int dialogwidth,int tialogtop,int dialogleft,
										   string center,string help,string resizable,string status)
		{
			string str;
			// center, help, resizable and status go in as raw feature values, such as Yes or No.
			str = "<script>window.showModalDialog(\"" + HttpUtility.JavaScriptStringEncode(url) + "\",\"newwin\",\"dialogHeight: " +  dialogheight.ToString() + "px; dialogWidth: " + dialogwidth.ToString() + "px; dialogTop: " + tialogtop.ToString() + "px; dialogLeft: " + dialogleft.ToString() + "px; edge: Raised; center: "+HttpUtility.JavaScriptStringEncode(center)+"; help: "+HttpUtility.JavaScriptStringEncode(help)+"; resizable: "+HttpUtility.JavaScriptStringEncode(resizable)+"; status: "+HttpUtility.JavaScriptStringEncode(status)+";\");</script>";
			System.Web.HttpContext.Current.Response.Write(str);
		}

		/// <summary>
		/// 重定向到指定页面
		/// </summary>
		/// <param name="pageurl">下一步的动向</param>
		public static void Redirect(string pageurl)
		{
			// Passing true ends the response, so code after this call does not run.
			System.Web.HttpContext.Current.Response.Redirect(pageurl,true);
		}

		/// <summary>
		/// 输出在新窗口中打开指定页面的脚本
		/// </summary>
		public static void Redirect(string pageurl,string toolbar,string status,string scrollbars)
		{
			// The script only defines opennew, which runs when other page script calls it. It
			// opens the maximised window only when the page has no frames, then clears
			// window.opener and calls window.ClosedDB, which the page must define.
			string str = "<script language=\"javascript\">function opennew(){if (parent.frames.length==0){var udswin=window.open(\""+HttpUtility.JavaScriptStringEncode(pageurl)+"\",\"\",\"toolbar="+HttpUtility.JavaScriptStringEncode(toolbar)+",location=no,directories=no,status="+HttpUtility.JavaScriptStringEncode(status)+",menubar=no,scrollbars="+HttpUtility.JavaScriptStringEncode(scrollbars)+",resizable=yes,fullscreen=no\");udswin.moveTo(0,0);udswin.resizeTo(window.screen.availWidth,window.screen.availHeight);}window.opener = null;window.ClosedDB();}</script>";
			System.Web.HttpContext.Current.Response.Write(str);
		}

		/// <summary>
		/// 刷新左边菜单
		/// </summary>
		public static void Reload()
		{
			// Needs a parent frameset with a frame named contents; that frame is reloaded.
			System.Web.HttpContext.Current.Response.Write("<script language='javascript'>parent.contents.location.reload();</script>");
		}
		/// <summary>
		/// 关闭当前窗口
		/// </summary>
		public static void CloseWindow()
		{
			System.Web.HttpContext.Current.Response.Write("<script language=JavaScript>window.close();</script>");
		}
		public static void OPenWindow(string url)
		{
			// Opens a 500 by 180 window at left 240, top 280.
			System.Web.HttpContext.Current.Response.Write("<script language=JavaScript>window.open('"+ HttpUtility.JavaScriptStringEncode(url) +"','_blank','left=240,top=280,width=500,height=180');</script>");
		}
		public static void OPenWindow(string url,string infos)
		{
			// infos is a window.open feature string, for example width=600,height=400.
			System.Web.HttpContext.Current.Response.Write("<script language=JavaScript>window.open('"+ HttpUtility.JavaScriptStringEncode(url) +"','_blank','"+ HttpUtility.JavaScriptStringEncode(infos) +"');</script>");
		}
		/// <summary>
		/// 显示消息提示对话框
		/// </summary>
		/// <param name="Message">需要提示的消息文字</param>
		public static void ShowMessage(string Message)
		{
			System.Web.HttpContext.Current.Response.Write("<script>alert(\""+HttpUtility.JavaScriptStringEncode(Message)+"\");</script>");
		}
		/// <summary>
		/// 显示消息提示对话框
		/// </summary>
		/// <param name="Message">消息提示信息</param>
		/// <param name="back">单击"确定"后转向的URL</param>
		public static void ShowMessage(string Message,string back)
		{
			// back takes two fixed words. Closed() alerts and then calls window.Closed, which the
			// page must define; Null alerts and then goes back in history; any other value is
			// shown in the message and loaded as the next URL.
			if(back=="Closed()")
			{	
				System.Web.HttpContext.Current.Response.Write("<script language=javascript>alert(\"" + HttpUtility.JavaScriptStringEncode(Message) +"\");window.Closed();</script>");
			}
			else if(back!="Null")
			{
				// The doubled backslashes produce \n\n in the script, which shows as a blank line
				// in the alert.
				System.Web.HttpContext.Current.Response.Write("<script language=javascript>alert(\"" + HttpUtility.JavaScriptStringEncode(Message) + "\\n\\n系统将返回url为" + HttpUtility.JavaScriptStringEncode(back) +"的页面.....\");document.location=\"" + HttpUtility.JavaScriptStringEncode(back) + "\";</script>");
			}			
			else
			{
				System.Web.HttpContext.Current.Response.Write("<script language=javascript>alert(\"" + HttpUtility.JavaScriptStringEncode(Message) + "\\n\\n系统将返回前一页面.....\");history.back();</script>");
			}
		}	
        public static void OpenFullScreenWindow(string filename)
        {
            // Writes a script plus a body tag whose onLoad calls OpenWin, so the output belongs
            // where a body element may start.
            System.Text.StringBuilder JSBuilder = new System.Text.StringBuilder("");
            JSBuilder.Append("<SCRIPT LANGUAGE=\"JavaScript\">\n");
            JSBuilder.Append("<!-- Begin\n");
            JSBuilder.Append("url = \""+HttpUtility.JavaScriptStringEncode(filename)+"\";\n");
            // document.all exists only in Internet Explorer; other browsers take the plain
            // window.open branch, with no size features.
            JSBuilder.Append("if (document.all) \n");
            JSBuilder.Append("{\n");
            JSBuilder.Append("  var wide = window.screen.availWidth;\n");
            JSBuilder.Append("  var high = window.screen.availHeight;\n");
            JSBuilder.Append("}\n");
            JSBuilder.Append("function OpenWin() \n");
            JSBuilder.Append("{\n");
            JSBuilder.Append("if (document.all) \n");
            JSBuilder.Append("{\n");
            JSBuilder.Append("  var Boomer = window.open(url,\"_blank\",\"\"+wide+\",\"+high+\",top=0,left=0,toolbar=no, menubar=no,scrollbars=auto, resizable=no,location=no, status=no\");\n");
            // A null window means the popup was blocked; the user is told and nothing else runs.
            JSBuilder.Append("  if(Boomer==null)\n");
            JSBuilder.Append("  {\n");
            JSBuilder.Append("   alert(\"对不起，因浏览器阻止了弹出窗口,无法进入系统！\")\n");
            JSBuilder.Append("   return;\n");
            JSBuilder.Append("  }\n");
            JSBuilder.Append("  else\n");
            JSBuilder.Append("  {\n");
            // After a successful popup, CloseWin runs to close the window that launched it.
            JSBuilder.Append("    document.write(CloseWin())\n");
            JSBuilder.Append("  }\n");
            JSBuilder.Append("  Boomer.focus();\n");
            JSBuilder.Append("  Boomer.location = url;\n");
            JSBuilder.Append("  Boomer.resizeTo(wide,high);\n");
            JSBuilder.Append("} \n");
            JSBuilder.Append("else \n");
            JSBuilder.Append("{\n");
            JSBuilder.Append("   var open1=window.open(url,\"_blank\",\"\");\n");
            JSBuilder.Append("}\n");
            JSBuilder.Append("}\n");
            JSBuilder.Append("// End -->\n");
            JSBuilder.Append("function CloseWin()\n");
            JSBuilder.Append("{\n");
            JSBuilder.Append("  var ua=navigator.userAgent\n");
            JSBuilder.Append("  var ie=navigator.appName==\"Microsoft Internet Explorer\"?true:false\n");
            JSBuilder.Append("  if(ie)\n");
            JSBuilder.Append("  {\n");
            // Takes the version between MSIE and the next semicolon, so MSIE 6.0; gives 6.
            JSBuilder.Append("    var IEversion=parseFloat(ua.substring(ua.indexOf(\"MSIE \")+5,ua.indexOf(\";\",ua.indexOf(\"MSIE \"))))\n");
            JSBuilder.Append("    if(IEversion< 5.5)\n");
            JSBuilder.Append("\t{\n");
            // Before version 5.5, the window is closed through an ActiveX object's Close command
            // instead of window.close.
            JSBuilder.Append("      var str  = '<object id=noTipClose classid=\"clsid:ADB880A6-D8FF-11CF-9377-00AA003B7A11\">'\n");
            JSBuilder.Append("      str += '<param name=\"Command\" value=\"Close\"></object>';\n");
            JSBuilder.Append("      document.body.insertAdjacentHTML(\"beforeEnd\", str);\n");
            JSBuilder.Append("      document.all.noTipClose.Click();\n");
            JSBuilder.Append("    }\n");
            JSBuilder.Append("   else\n");
            JSBuilder.Append("   {\n");
            JSBuilder.Append("     window.opener =null;\n");
            JSBuilder.Append("     window.close();\n");
            JSBuilder.Append("   }\n");
            JSBuilder.Append("  }\n");
            JSBuilder.Append("  else\n");
            JSBuilder.Append("  {\n");
            JSBuilder.Append("   window.close()\n");
            JSBuilder.Append("   }\n");
            JSBuilder.Append("}\n");
            JSBuilder.Append("</script>\n");
            JSBuilder.Append("<body onLoad=\"OpenWin()\">\n");
            System.Web.HttpContext.Current.Response.Write(JSBuilder.ToString());
        }
    }
}
