using System;
using System.Configuration;

namespace renrato
{
	/// <summary>
	/// Gives each session the connection string (DBStr) and company (COMPID) from web.config.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		protected void Session_Start(object sender, EventArgs e)
		{
			Session["DBStr"] = ConfigurationManager.AppSettings["DBStr"];
			Session["COMPID"] = ConfigurationManager.AppSettings["COMPID"];
		}
	}
}
