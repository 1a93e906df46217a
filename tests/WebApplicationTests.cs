/*
 * Starts the web application through its serve.sh script on a fixed port, then acts as a browser.
 * It requests pages, reads their hidden fields from the HTML, and posts them back with the fields
 * and event target of the control being clicked. Each sign-in starts a new cookie container, which
 * then carries that user's session across requests. The single test takes one document through
 * creation, submission and approval as two users, then creates and deletes a copy, checking the
 * state image and the markup after each step.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace QuabeTro.Tests
{
	/// <summary>
	/// The Document Approval pages through the real host (nginx and fastcgi-mono-server4 on
	/// 127.0.0.1), as a browser uses them.
	/// </summary>
	public class WebApplicationTests : IDisposable
	{
		/// <summary>
		/// The port is passed to the script as PORT and used in every request URL.
		/// </summary>
		private const int Port = 8190;
		private readonly string _serve;
		private CookieContainer _cookies;

		public WebApplicationTests()
		{
			_serve = Path.Combine(Checkout.Folder("QuabeTro.DocumentApproval.Web"), "serve.sh");
			Serve("start");
		}

		public void Dispose()
		{
			Serve("stop");
		}

		private void Serve(string command)
		{
			// The script path is quoted so a folder with spaces stays one argument. The call waits
			// for the script to exit.
			ProcessStartInfo start = new ProcessStartInfo("bash", "\"" + _serve + "\" " + command);
			start.UseShellExecute = false;
			start.EnvironmentVariables["PORT"] = Port.ToString();
			Process.Start(start).WaitForExit();
		}

		private string Send(string page, NameValueCollection form)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + Port + "/" + page);
			request.CookieContainer = _cookies;
			if (form != null)
			{
				// Each field is sent as key=value. Only values are URL-encoded, so ASCII is enough
				// to encode the body.
				byte[] body = Encoding.ASCII.GetBytes(string.Join("&", Array.ConvertAll(form.AllKeys, key => key + "=" + HttpUtility.UrlEncode(form[key]))));
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				request.GetRequestStream().Write(body, 0, body.Length);
			}
			// GetResponse throws WebException when the connection is refused or the status is an
			// error, and SignIn relies on that to retry.
			using (StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream()))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Posts the page back with its hidden fields and the given ones, as its form does.
		/// </summary>
		private string PostBack(string page, string html, params string[] fields)
		{
			NameValueCollection form = new NameValueCollection();
			// The pattern expects the attributes in the order name, id, value. Values are
			// HTML-decoded, since the markup encodes them.
			foreach (Match hidden in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
			{
				form[hidden.Groups[1].Value] = HttpUtility.HtmlDecode(hidden.Groups[2].Value);
			}
			// The fields alternate name and value. A given value replaces a hidden field of the
			// same name.
			for (int i = 0; i < fields.Length; i += 2)
			{
				form[fields[i]] = fields[i + 1];
			}
			return Send(page, form);
		}

		private string SignIn(string user)
		{
			_cookies = new CookieContainer();
			string page = null;
			// The request is retried once a second while the server starts. From attempt 60 the
			// filter stops catching, so up to 61 tries are made before the error escapes.
			for (int attempt = 0; page == null; attempt++)
			{
				try
				{
					page = Send("Login.aspx", null);
				}
				catch (WebException) when (attempt < 60)
				{
					System.Threading.Thread.Sleep(1000);
				}
			}
			// Each user signs in with the user name as the password.
			return PostBack("Login.aspx", page, "ctlUser", user, "ctlPassword", user, "ctlSignIn", "Sign in");
		}

		/// <summary>
		/// Clicks the action link whose caption is [name]; the link must be enabled.
		/// </summary>
		private string Act(string html, string name, params string[] fields)
		{
			// The link's target id sits between HTML-encoded quotes in its __doPostBack call, and
			// its caption follows an image in square brackets.
			Match link = Regex.Match(html, "__doPostBack\\(&#39;(\\w+)&#39;,&#39;&#39;\\)\"><img[^>]*><br>\\[" + name + "\\]");
			Assert.True(link.Success, name);
			string[] form = new string[fields.Length + 2];
			form[0] = "__EVENTTARGET";
			form[1] = link.Groups[1].Value;
			fields.CopyTo(form, 2);
			// The post goes to the form's own action URL. The query string, such as ?id=, is taken
			// from it and &amp; is turned back into &.
			return PostBack("EditDocument.aspx" + Regex.Match(html, "action=\"/EditDocument.aspx([^\"]*)\"").Groups[1].Value.Replace("&amp;", "&"), html, form);
		}

		private static string State(string html)
		{
			// The state is read from the name of the state image, s_<State>.png, so "Draft" comes
			// from s_Draft.png.
			return Regex.Match(html, "s_(\\w+)\\.png").Groups[1].Value;
		}

		[Fact]
		public void AuthorCreatesAndSubmitsReviewerApprovesAuthorDeletes()
		{
			string title = "Report " + Guid.NewGuid().ToString("N");
			string list = SignIn("alice");
			Assert.Contains("href=\"EditDocument.aspx\"", list);
			string page = Send("EditDocument.aspx", null);
			Assert.Equal("New", State(page));
			page = Act(page, "Create", "ctlTitle", title, "ctlContent", "First draft");
			Assert.Equal("Draft", State(page));
			page = Act(page, "Submit", "ctlTitle", title, "ctlContent", "First draft");
			Assert.Equal("Submitted", State(page));
			// Once the document is submitted, the title input is rendered disabled.
			Assert.Contains("disabled=\"disabled\"", Regex.Match(page, "<input[^>]*name=\"ctlTitle\"[^>]*>").Value);

			SignIn("rita");
			list = PostBack("ViewDocuments.aspx", Send("ViewDocuments.aspx", null), "ctlTitle", title, "ctlSearch", "Search");
			// The second user gets no link for creating a new document.
			Assert.DoesNotContain("href=\"EditDocument.aspx\"", list);
			// The id is taken from the list link whose text starts with the unique title.
			string id = Regex.Match(list, "EditDocument.aspx\\?id=(\\d+)\">" + title).Groups[1].Value;
			page = Act(Send("EditDocument.aspx?id=" + id, null), "Approve");
			Assert.Equal("Approved", State(page));

			SignIn("alice");
			page = Act(Send("EditDocument.aspx", null), "Create", "ctlTitle", title + " copy");
			list = Act(page, "Delete");
			Assert.Contains("<h1>Documents</h1>", list);
			Assert.DoesNotContain(title + " copy", list);
			// The copy is gone from the list, while the approved original is still there.
			Assert.Contains(title, list);
		}
	}
}
