/*
 * Sends a message either to the one user selected in the username list or to every user listed in
 * it, inserting one Yx_Messages row per recipient. The list is filled from YX_UserInfo on first
 * load, showing YX_User as text and carrying YX_UserID as value. The kind selector swaps Panel1
 * and Panel2. Button1 runs the single send from title1 and content1, and Button2 runs the bulk
 * send from title2 and content2. Both sanitize the text with ClearInputString and end the response
 * with a script that alerts and reloads the page.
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

public partial class Admin_Messages_Yx_SendVip : System.Web.UI.Page
{
    private DrabeTra.YX_sql Exsql = new DrabeTra.YX_sql();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            BindUserName();
        }
    }
    /// <summary>
    /// 绑定UserName
    /// </summary>
    private void BindUserName()//绑定UserName
    {
        try
        {
            Exsql.Open();
        }
        catch (Exception ex)
        {
            Response.Write("数据库连接失败！<br>" + ex.Message);
        }
        // Every user row is loaded; only YX_User and YX_UserID are used, for the list's text and
        // value.
        string dbsql = "SELECT * FROM YX_UserInfo";
        DataSet dbset = new DataSet();
        try
        {
            SqlDataAdapter myadap = new SqlDataAdapter(dbsql, Exsql.con);
            myadap.Fill(dbset, "users");
            username.DataSource = dbset.Tables["users"].DefaultView;
            username.DataTextField = "YX_User";
            username.DataValueField = "YX_UserID";
            username.DataBind();
        }
        catch (Exception ex)
        {
            Response.Write("数据绑定用户信息时出错！<br>" + ex.Message);
        }
        // The connection is closed whether or not binding failed, since the catch only writes the
        // error.
        Exsql.Close();
    }
    protected void kind_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Index 0 shows Panel1 and index 1 shows Panel2, each time hiding the other; any other
        // index leaves both panels as they are.
        if (kind.SelectedIndex == 0)
        {
            Panel1.Visible = true;
            Panel2.Visible = false;
        }
        if (kind.SelectedIndex == 1)
        {
            Panel2.Visible = true;
            Panel1.Visible = false;
        }

    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        SendSingle();//调用单发的方法
    }
    /// <summary>
    /// 发送信息
    /// </summary>
    private void SendSingle()//发送信息
    {
        // A SelectedIndex of -1 means no item is selected.
        if (username.SelectedIndex != -1)
        {
            // If the sanitized title or content is empty, nothing is inserted and the method
            // returns without writing any message.
            if ((ClearInputString(title1.Text, title1.Text.Length) != "") && (ClearInputString(content1.Text, content1.Text.Length) != ""))
            {
                try
                {
                    Exsql.Open();
                }
                catch (Exception ex)
                {
                    Response.Write("数据库连接失败！" + ex.Message);
                }
                // New rows get Yx_Hf '1', the same value the list page shows as replied.
                string sendstring = "INSERT INTO Yx_Messages(Yx_UserName,Yx_SendID,Yx_Title,Yx_Content,Yx_Hf) VALUES(@username,@sendid,@title,@content,'1')";
                SqlCommand myCmd = new SqlCommand(sendstring, Exsql.con);
                // Yx_UserName stores the visible user name, and Yx_SendID stores the YX_UserID
                // value bound to the item.
                myCmd.Parameters.AddWithValue("@username", username.SelectedItem.Text);
                myCmd.Parameters.AddWithValue("@sendid", username.SelectedValue);
                myCmd.Parameters.AddWithValue("@title", ClearInputString(title1.Text, title1.Text.Length));
                myCmd.Parameters.AddWithValue("@content", ClearInputString(content1.Text, content1.Text.Length));
                try
                {
                    myCmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Response.Write("添加在线信息时出错！<br>" + ex.Message);
                    Exsql.Close();
                    Response.End();
                }
                Exsql.Close();
                Response.Write("<script>alert('发送成功！');location.href='Yx_SendVip.aspx';</script>");
                Response.End();
            }
        }
        else
        {
            Response.Write("<script>alert('没有要发送信息的对象!');history.back(-1);</script>");
            Response.End();
        }
    }
    /// <summary>
    /// 清理输入的特殊字符
    /// </summary>
    private string ClearInputString(string inputstring, int maxlength)
    {
        // Sanitizing works as on the reply page: it trims, drops spaces, double quotes, angle
        // brackets and apostrophes, and keeps everything else; for example "hi <b>" becomes "hib".
        StringBuilder retVal = new StringBuilder();

        if (inputstring != null && inputstring != string.Empty)
        {
            inputstring = inputstring.Trim();
            // Callers pass the untrimmed length, so this cut never applies to them.
            if (inputstring.Length > maxlength)
            {
                inputstring = inputstring.Substring(0, maxlength);
            }
            for (int i = 0; i < inputstring.Length; i++)
            {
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
            retVal.Replace("'", "");
        }

        return retVal.ToString();

    }
    protected void Button2_Click(object sender, EventArgs e)
    {
        InsertAll();
    }
    /// <summary>
    /// 群发消息
    /// </summary>
    private void InsertAll()
    {
        try
        {
            Exsql.Open();
        }
        catch (Exception ex)
        {
            Response.Write("数据库连接失败！<br>" + ex.Message);
        }
        // One insert runs per list item, so a list of three users gives three rows with the same
        // title and content; this path makes no emptiness check.
        foreach (ListItem item in username.Items)
        {
            string inallstring = "INSERT INTO Yx_Messages(Yx_UserName,Yx_SendID,Yx_Title,Yx_Content,Yx_Hf) VALUES(@username,@sendid,@title,@content,'1')";
            SqlCommand myCmd = new SqlCommand(inallstring, Exsql.con);
            myCmd.Parameters.AddWithValue("@username", item.Text);
            myCmd.Parameters.AddWithValue("@sendid", item.Value);
            // Sanitizing is repeated on each pass and gives the same text every time.
            myCmd.Parameters.AddWithValue("@title", ClearInputString(title2.Text, title2.Text.Length));
            myCmd.Parameters.AddWithValue("@content", ClearInputString(content2.Text, content2.Text.Length));
            try
            {
                myCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // A failure ends the response here, and rows already inserted for earlier users
                // stay in the table.
                Response.Write("添加群发在线消息时出错！<br>" + ex.Message);
                Exsql.Close();
                Response.End();
            }
        }
        Exsql.Close();
        // This line is only reached when every insert succeeded.
        Response.Write("<script>alert('发送成功！');location.href='Yx_SendVip.aspx';</script>");
        Response.End();
    }
}
