/*
 * Lists every message in GridView1, newest first by Yx_Time, binding on first load and again
 * whenever the grid changes page; StateShow turns the reply flag into display text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class Admin_Messages_Yx_ManageMessages : System.Web.UI.Page
{
    private DrabeTra.YX_sql Exsql = new DrabeTra.YX_sql();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)//判断是否第一次加载
        {
            BindMessages();
        }
    }
    /// <summary>
    /// 数据绑定在线消息
    /// </summary>
    private void BindMessages()//数据绑定在线消息
    {
        try
        {
            Exsql.Open();
        }
        catch (Exception ex)
        {
            Response.Write("数据库连接失败！<br>" + ex.Message);
        }
        string selstring = "SELECT * FROM Yx_Messages ORDER BY Yx_Time DESC";
        SqlDataAdapter myadap = new SqlDataAdapter(selstring, Exsql.con);
        DataSet myset = new DataSet();
        try
        {
            myadap.Fill(myset, "messages");
            GridView1.DataSource = myset.Tables["messages"].DefaultView;
            GridView1.DataBind();
        }
        finally
        {
            // The finally closes the connection even when Fill or DataBind throws.
            Exsql.Close();
        }
    }
    /// <summary>
    /// 根据回复状态赋值
    /// </summary>
    public string StateShow(int state)//根据回复状态赋值
    {
        string str = "";
        // A state of 0 gives the plain unreplied text and 1 gives red replied markup; any other
        // value returns the empty string.
        if (state == 0)
        {
            str = "未回复";
        }
        if (state == 1)
        {
            str = "<font color=red>已回复</font>";
        }
        return str;
    }
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Data is bound only on first load, so after setting the new page index the grid must be
        // bound again to show the rows of that page.
        GridView1.PageIndex = e.NewPageIndex;
        BindMessages();
    }
}
