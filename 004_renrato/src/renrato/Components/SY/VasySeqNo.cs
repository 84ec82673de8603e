using System;
using System.Data.SqlClient;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.SY
{
	/// <summary>
	/// Draws document numbers: the date as yyyyMMdd and a four-digit counter kept per key and day
	/// in asyseqno. Drawn on the caller's command, a rollback also takes the number back.
	/// </summary>
	public class VasySeqNo
	{
		private string DBStr;

		public string setDBStr { set { DBStr = value; } }

		public string NextSeqno(string key, DateTime date, SqlCommand cmd)
		{
			SqlCommand command = cmd ?? SqlHelper.GetCommand1(DBStr);
			SqlParameter keyParameter = command.Parameters.AddWithValue("@seqkey", key);
			SqlParameter dateParameter = command.Parameters.AddWithValue("@seqdate", date.Date);
			try
			{
				command.CommandText = "update asyseqno set lastno=lastno+1 where seqkey=@seqkey and seqdate=@seqdate";
				if (command.ExecuteNonQuery() == 0)
				{
					command.CommandText = "insert asyseqno(seqkey,seqdate,lastno) values(@seqkey,@seqdate,1)";
					command.ExecuteNonQuery();
				}
				command.CommandText = "select lastno from asyseqno where seqkey=@seqkey and seqdate=@seqdate";
				return date.ToString("yyyyMMdd") + Convert.ToInt32(command.ExecuteScalar()).ToString("0000");
			}
			finally
			{
				command.Parameters.Remove(keyParameter);
				command.Parameters.Remove(dateParameter);
				if (cmd == null) SqlHelper.EndCommand(command);
			}
		}
	}
}
