/*
 * Deletes a group by its group number only when style is "0"; any other style deletes nothing but
 * still returns "True", and an exception returns "10".
 */
using System.Data.SqlClient;
using MSXML;
using com.midarex.elvavan.DataAccessLayer;

namespace renrato.Components.PS
{
  public class VApsgroup
  {
    #region public
    public VApsgroup()
    {}
    public static string delhead(string unitno,string style,string DBStr)
    {
      System.Data.SqlClient.SqlCommand Command1= SqlHelper.GetCommand1(DBStr);
      try
      {
        if(style=="0")
        {
          Command1.CommandText="delete apsgroup where groupno=@unitno";	
          Command1.Parameters.AddWithValue("@unitno",unitno);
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
