/*
 * Deletes a machine only if no table listed in apsmachinetables still refers to it. Each listed
 * table is probed through its named column for the machine number. A hit returns "100" with
 * nothing deleted. Otherwise style "0" deletes the machine and "True" is returned; an exception
 * returns "10".
 */
using System.Data.SqlClient;
using System.Data;

using com.midarex.elvavan.DataAccessLayer;


			 


namespace renrato.Components.PS
{
  public class VApsmachine
  {
    #region public
    public VApsmachine()
    {}

    public static string delhead(string unitno,string style,string DBStr)
    {
      object found=null;
      string strsql="";
      SqlCommand Command1= SqlHelper.GetCommand1(DBStr);
      try
      {
        strsql="select tblname,unitname from apsmachinetables";
        Command1.CommandText = strsql;
        Command1.CommandType = CommandType.Text;

        SqlDataAdapter myadapter=new SqlDataAdapter(Command1);
        DataSet ds=new DataSet();
        myadapter.Fill(ds);
        // The parameter is added after the list is loaded and stays on the command for every probe
        // and for the delete.
        Command1.Parameters.AddWithValue("@unitno",unitno);
        for(int i=0;i<ds.Tables[0].Rows.Count;i++)
        {
          strsql="select top 1 * from "+ds.Tables[0].Rows[i]["tblname"].ToString()+" where "+ds.Tables[0].Rows[i]["unitname"].ToString()+"=@unitno";
          Command1.CommandText= strsql;
          Command1.CommandType = CommandType.Text;
          found = Command1.ExecuteScalar();
          // ExecuteScalar returns null only when the probe finds no row, so any found row, even
          // one whose first column is DBNull, blocks the delete.
          if(found != null)
          {
            SqlHelper.EndCommand(Command1);
            return "100";
          }
        }
        if(style=="0")
        {
          Command1.CommandText="delete apsmachine where macno=@unitno";	
          Command1.ExecuteNonQuery();
        }
        SqlHelper.EndCommand(Command1);
        return "True";
      }
      catch 
      {
        SqlHelper.EndCommand(Command1);
        return "10";
      }	
    }
    #endregion
  }
}
