/*
 * Deletes one message, chosen by the id query value, then sends the browser a script that alerts
 * and goes back to the message list. A missing id sends an error alert that steps back in history
 * instead.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class Admin_Messages_Yx_DelMessages : System.Web.UI.Page
{
    private DrabeTra.YX_sql Exsql = new DrabeTra.YX_sql();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["id"] != null)//判断传入的参数是否为正确参数
        {
            // If the delete fails, DelMessages ends the response itself, so the success alert
            // below is only written after a completed delete.
            DelMessages(Request.QueryString["id"]);
            Response.Write("<script>alert('删除成功！');location.href='Yx_ManageMessages.aspx';</script>");
            Response.End();
        }
        else
        {
            Response.Write("<script>alert('参数传递错误！');history.back(-1);</script>");
            Response.End();
        }
    }
    /// <summary>
    /// 根据ID删除在线消息
    /// </summary>
    private void DelMessages(string id)//根据ID删除在线消息
    {
        try
        {
            Exsql.Open();
        }
        catch (Exception ex)
        {
            Response.Write("数据库连接失败！<br>" + ex.Message);
        }
        string delstring = "DELETE  FROM Yx_Messages WHERE Yx_ID=@id";
        SqlCommand myCmd = new SqlCommand(delstring, Exsql.con);//新建删除语句
        // The id travels as a SQL parameter, so its text is matched as a value and is not joined
        // into the statement.
        myCmd.Parameters.AddWithValue("@id", id);
        try//删除该在线留言
        {
            myCmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            Response.Write("删除在线消息时出错！" + ex.Message);
            Exsql.Close();
            Response.End();
        }
        Exsql.Close();
    }
}
