using System;
using System.Data.SqlClient;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.common
{
	/// <summary>
	/// Reads a function's approval workflow (asyflow: its steps in stepno order). The queries run
	/// on the caller's command, inside its transaction; without one, on a connection of their own.
	/// </summary>
	public class VasyAlert
	{
		private string DBStr;

		public string setDBStr { set { DBStr = value; } }

		public bool HaveFlow(SqlCommand cmd, string funcno)
		{
			return Convert.ToInt32(Scalar(cmd, "select count(*) from asyflow where funcno=@flowfuncno", funcno, "")) > 0;
		}

		/// <summary>
		/// The step after dotype ("m", the maker, stands before the first step), or "" at the end.
		/// </summary>
		public string GetNextFlow(SqlCommand cmd, string funcno, string dotype)
		{
			return Convert.ToString(Scalar(cmd, "select top 1 dotype from asyflow where funcno=@flowfuncno and stepno>isnull((select stepno from asyflow where funcno=@flowfuncno and dotype=@flowdotype),0) order by stepno", funcno, dotype));
		}

		private object Scalar(SqlCommand cmd, string sql, string funcno, string dotype)
		{
			SqlCommand command = cmd ?? SqlHelper.GetCommand1(DBStr);
			SqlParameter funcnoParameter = command.Parameters.AddWithValue("@flowfuncno", funcno);
			SqlParameter dotypeParameter = command.Parameters.AddWithValue("@flowdotype", dotype);
			try
			{
				command.CommandText = sql;
				return command.ExecuteScalar();
			}
			finally
			{
				command.Parameters.Remove(funcnoParameter);
				command.Parameters.Remove(dotypeParameter);
				if (cmd == null) SqlHelper.EndCommand(command);
			}
		}
	}
}
