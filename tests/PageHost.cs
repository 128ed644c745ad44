using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace Belrimex.WebControls.Tests
{
	/// <summary>
	/// Serves a Page holding the control with Page.ProcessRequest, as ASP.NET does, to a request whose
	/// browser capabilities name the browser and version, so that the control's OnLoad detects it.
	/// </summary>
	static class PageHost
	{
		/// <summary>The application's virtual path, "/", which ASP.NET's host gives the app domain.</summary>
		static PageHost()
		{
			System.AppDomain.CurrentDomain.SetData(".appVPath", "/");
		}

		/// <summary>The response's img tag, HTML-decoded.</summary>
		public static string ImgTag(Control control, string browser, string version)
		{
			var request = new HttpRequest("Default.aspx", "http://localhost/Default.aspx", "");
			request.Browser = new HttpBrowserCapabilities
			{
				Capabilities = new Hashtable
				{
					{ "browser", browser },
					{ "version", version },
					{ "majorversion", version.Split('.')[0] }
				}
			};
			var response = new StringWriter();
			var page = new Page { AppRelativeVirtualPath = "~/Default.aspx" };
			page.Controls.Add(control);
			page.ProcessRequest(new HttpContext(request, new HttpResponse(response)));
			return HttpUtility.HtmlDecode(Regex.Match(response.ToString(), "<img[^>]*>").Value);
		}

		/// <summary>The first value the tag gives the attribute, the one a browser keeps; null if none.</summary>
		public static string Attr(string tag, string name)
		{
			Match match = Regex.Match(tag, " " + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
			return match.Success ? match.Groups[1].Value : null;
		}
	}
}
