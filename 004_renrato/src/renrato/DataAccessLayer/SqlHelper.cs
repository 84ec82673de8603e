/*
 * Every helper here gets its connection from GetCommand1 and gives it back through EndCommand. The
 * commit and rollback helpers end the transaction before closing. Both Execute methods close the
 * connection in a finally block, whether the statement succeeds or throws.
 */
using System.Data;
using System.Data.SqlClient;

namespace com.midarex.elvavan.DataAccessLayer
{
	/// <summary>
	/// Opens a connection per command. A command from GetTranCommand1 runs in a transaction that
	/// SqlCommit or SqlRollback ends; EndCommand closes a plain command's connection.
	/// </summary>
	public sealed class SqlHelper
	{
		private SqlHelper() {}

		public static SqlCommand GetCommand1(string connectionString)
		{
			SqlConnection connection = new SqlConnection(connectionString);
			connection.Open();
			return connection.CreateCommand();
		}

		public static SqlCommand GetTranCommand1(string connectionString)
		{
			SqlCommand command = GetCommand1(connectionString);
			// The transaction is set on the command, so every statement run through it belongs to
			// that transaction. The caller has to finish with SqlCommit or SqlRollback, which also
			// close the connection.
			command.Transaction = command.Connection.BeginTransaction();
			return command;
		}

		public static void EndCommand(SqlCommand command)
		{
			SqlConnection connection = command.Connection;
			command.Dispose();
			if (connection != null) connection.Close();
		}

		public static void SqlCommit(SqlCommand command)
		{
			if (command.Transaction != null) command.Transaction.Commit();
			EndCommand(command);
		}

		public static void SqlRollback(SqlCommand command)
		{
			try
			{
				// If Rollback throws, the finally below still disposes the command and closes its
				// connection, and the exception still reaches the caller.
				if (command.Transaction != null) command.Transaction.Rollback();
			}
			finally
			{
				EndCommand(command);
			}
		}

		public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			SqlCommand command = GetCommand1(connectionString);
			try
			{
				command.CommandType = commandType;
				command.CommandText = commandText;
				if (commandParameters != null) command.Parameters.AddRange(commandParameters);
				DataSet ds = new DataSet();
				new SqlDataAdapter(command).Fill(ds);
				// A SqlParameter can sit in only one parameter collection at a time. Clearing
				// releases the caller's parameters so they can be added to another command.
				command.Parameters.Clear();
				return ds;
			}
			finally
			{
				EndCommand(command);
			}
		}

		/// <summary>
		/// Runs a stored procedure with its arguments given in the procedure's order.
		/// </summary>
		public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
		{
			SqlCommand command = GetCommand1(connectionString);
			try
			{
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = spName;
				command.Parameters.AddRange(StoredProcedureParameters(parameterValues));
				return command.ExecuteNonQuery();
			}
			finally
			{
				EndCommand(command);
			}
		}

		internal static SqlParameter[] StoredProcedureParameters(object[] parameterValues)
		{
			// An empty argument list gives an empty array, and the procedure runs with no
			// parameters. A null array throws here, at Length.
			SqlParameter[] parameters = new SqlParameter[parameterValues.Length];
			for (int i = 0; i < parameterValues.Length; i++)
			{
				// The parameters get no names, so they go by position. A null argument becomes
				// DBNull.Value so the procedure receives SQL NULL; a parameter whose Value is null
				// counts as not supplied.
				parameters[i] = new SqlParameter { Value = parameterValues[i] ?? System.DBNull.Value };
			}
			return parameters;
		}
	}
}
