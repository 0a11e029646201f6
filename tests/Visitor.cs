using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using BotVerifyASPNET;
using Xunit;

// The tests read the pictures back with System.Drawing, whose libgdiplus under Mono corrupts its
// memory when two threads use it at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One visitor of a site: the page that places the control and the handler at BotVerify.aspx
/// share this visitor's session, as ASP.NET joins them.
/// </summary>
public class Visitor
{
	public readonly SessionStateItemCollection Session = new SessionStateItemCollection();

	public class Answer : SimpleWorkerRequest
	{
		public MemoryStream Body = new MemoryStream();
		public string ContentType;

		public Answer(string page, string query)
			: base("/", System.AppDomain.CurrentDomain.BaseDirectory, page, query, TextWriter.Null)
		{
		}

		public override void SendResponseFromMemory(byte[] data, int length)
		{
			Body.Write(data, 0, length);
		}
	}

	private HttpContext Open(Answer answer)
	{
		HttpContext context = new HttpContext(answer);
		SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("visitor", Session, new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
		HttpContext.Current = context;
		return context;
	}

	/// <summary>
	/// Renders the control on a page of this visitor's and returns its markup.
	/// </summary>
	public string Render(BotVerify control)
	{
		Place(control);
		StringWriter markup = new StringWriter();
		control.RenderControl(new HtmlTextWriter(markup));
		return markup.ToString();
	}

	/// <summary>
	/// Asks the handler at BotVerify.aspx for the command.
	/// </summary>
	public Answer Get(string cmd)
	{
		Answer answer = new Answer("BotVerify.aspx", "cmd=" + cmd);
		HttpContext context = Open(answer);
		new BotVerifyHandler.BotVerify().ProcessRequest(context);
		answer.ContentType = context.Response.ContentType;
		context.Response.Flush();
		return answer;
	}

	public bool Check(BotVerify control, string typed)
	{
		Place(control);
		return control.IsValidate(typed);
	}

	/// <summary>
	/// Puts the control on a page of this visitor's. The page is made before the request is
	/// current, as it reads the configuration of the request's site, which has none here.
	/// </summary>
	private void Place(BotVerify control)
	{
		HttpContext.Current = null;
		Page page = new Page();
		Open(new Answer("Default.aspx", ""));
		page.Controls.Add(control);
	}
}
