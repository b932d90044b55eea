namespace RenriZa
{
	using System;
	using System.Web;
	using RenriZa.Code;
	using DecisionsFramework;

	public class DecisionsURLRewriteModule : IHttpModule
	{
		Log log = new Log("DecisionsURLRewriteModule");

		RewriteEngine rewriteEngine = new RewriteEngine();
		public void Dispose()
		{

		}

		public void Init(HttpApplication context)
		{
			context.PostAuthenticateRequest += new EventHandler(this.ContextOnPostAuthenticateRequest);
		}

		/// <summary>
		/// Skips content requests and sets up service clients before rewriting; rewrite errors are
		/// logged, then rethrown so the request still fails. A folder path, rewritten or not, then
		/// goes to the folder's Default.aspx, as the server does not map it (Web.config).
		/// </summary>
		void ContextOnPostAuthenticateRequest(object sender, EventArgs eventArgs)
		{
			if (!Helper.IsContentRequest())
			{
				ServiceClientsAspNetHelper.Setup();

				try
				{
					rewriteEngine.Rewrite();
				}
				catch (Exception ex)
				{
					log.LogException(null, ex);
					throw;
				}
				string path = HttpContext.Current.Request.FilePath;
				if (path.EndsWith("/") && System.IO.File.Exists(HttpContext.Current.Server.MapPath(path + "Default.aspx")))
					HttpContext.Current.RewritePath(path + "Default.aspx", false);
			}

		}

		void OnBeginRequest(object sender, EventArgs eventArgs)
		{
		}

	}
}
