/*
 * Shows the stored reply of one message, picked by the id query value, in TextBox2, and on Button1
 * saves the edited reply and marks the message replied. The first load reads the row through
 * BindContent. The click goes through UpdateHf, which sanitizes the text with ClearInputString
 * both for its emptiness check and again for the update.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class Admin_Messages_Yx_ManageMessagesH : System.Web.UI.Page
{
    private DrabeTra.YX_sql Exsql = new DrabeTra.YX_sql();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)//判断是否第一次加载
        {
            if (Request.QueryString["id"] != null)//判断传入参数是否正确
            {
                BindContent(Request.QueryString["id"]);
            }
            else
            {
                Response.Write("<script>alert('参数传递错误！');history.back(-1);</script>");
                Response.End();
            }
        }
    }
    /// <summary>
    /// 根据ID绑定要回复的留言
    /// </summary>
    private void BindContent(string id)//根据ID绑定要回复的留言
    {
        try
        {
            Exsql.Open();
        }
        catch (Exception ex)
        {
            Response.Write("数据库连接失败！<br>" + ex.Message);
        }
        string selstring = "SELECT * FROM Yx_Messages WHERE Yx_ID=@id";
        SqlCommand myCmd = new SqlCommand(selstring, Exsql.con);//读取要回复的留言内容
        myCmd.Parameters.AddWithValue("@id", id);
        SqlDataReader dr = null;
        try
        {
            // CloseConnection ties the connection to the reader, so the dr.Close() call at the end
            // also closes the connection; on failure the response is ended here, so dr is never
            // null below.
            dr = myCmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
        catch (Exception ex)
        {
            Response.Write("查询记录时出错！<br>" + ex.Message);
            Exsql.Close();
            Response.End();
        }
        // When no row matches, or the reply is DBNull (which ToString turns into an empty string),
        // TextBox2 is left empty.
        if (dr.Read())
        {
            TextBox2.Text = dr["Yx_Back"].ToString();//如果已经回复过，则绑定回复的内容
        }
        else
        {
            TextBox2.Text = "";//初始状态
        }
        dr.Close();
    }
    /// <summary>
    /// 根据ID修正回复留言的状态
    /// </summary>
    private void UpdateHf(string id)//根据ID修正回复留言的状态
    {
        //如果输入项不为空则更新留言的回复信息
        if (ClearInputString(TextBox2.Text, TextBox2.Text.Length) != "")
        {
            try
            {
                Exsql.Open();
            }
            catch (Exception ex)
            {
                Response.Write("数据库连接失败！<br>" + ex.Message);
            }
            // Setting Yx_Hf to '1' is what makes the list page show the message as replied.
            string upstring = "UPDATE Yx_Messages SET Yx_Back=@back,Yx_Hf='1' WHERE Yx_ID=@id";
            SqlCommand myCmd = new SqlCommand(upstring, Exsql.con);//更新SQL
            myCmd.Parameters.AddWithValue("@back", ClearInputString(TextBox2.Text, TextBox2.Text.Length));
            myCmd.Parameters.AddWithValue("@id", id);
            try
            {
                myCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Response.Write("回复在线留言时出错！<br>" + ex.Message);
                Exsql.Close();
                Response.End();
            }

            Exsql.Close();
            Response.Write("<script>alert('回复成功！');location.href='Yx_ManageMessages.aspx';</script>");
            Response.End();
        }
            //如果输入项为空则给出提示
        else
        {
            // Reached when the sanitized reply is empty, for example input made only of spaces or
            // "<>", so nothing is written.
            Response.Write("<script>alert('请输入回复的内容！');history.back(-1);</script>");
            Response.End();
        }
    }
    /// <summary>
    /// 清理输入的特殊字符
    /// </summary>
    private string ClearInputString(string inputstring, int maxlength)//清理输入的特殊字符
    {
        StringBuilder retVal = new StringBuilder();

        // Null or empty input skips the loop and returns the empty string.
        if (inputstring != null && inputstring != string.Empty)
        {
            inputstring = inputstring.Trim();
            // Callers here pass the untrimmed length, so after Trim this cut never applies to
            // them.
            if (inputstring.Length > maxlength)
            {
                inputstring = inputstring.Substring(0, maxlength);
            }
            for (int i = 0; i < inputstring.Length; i++)
            {
                // Spaces, double quotes and angle brackets are dropped; '=' falls through to the
                // '!' case and, like every other character, is kept.
                switch (inputstring[i])
                {
                    case ' ':
                        retVal.Append("");
                        break;
                    case '"':
                        retVal.Append("");
                        break;
                    case '<':
                        retVal.Append("");
                        break;
                    case '>':
                        retVal.Append("");
                        break;
                    case '=':

                    case '!':
                        retVal.Append(inputstring[i]);
                        break;
                    default:
                        retVal.Append(inputstring[i]);
                        break;
                }
            }
            // Apostrophes are removed after the loop; for example " a <b>'c' " trims to "a
            // <b>'c'", the loop yields "ab'c'", and this step leaves "abc".
            retVal.Replace("'", "");
        }

        return retVal.ToString();

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        // The id is read again from the query string on the click, so the posted URL must still
        // carry it.
        UpdateHf(Request.QueryString["id"].ToString());//调用方法更新留言状态以及回复信息
    }
}
