using System.Configuration;
using System.Data.SqlClient;

namespace DrabeTra
{
    /// <summary>
    /// 数据库连接类，连接字符串取自 web.config 的 YX_sql
    /// </summary>
    public class YX_sql
    {
        public SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["YX_sql"].ConnectionString);
        /// <summary>
        /// 打开数据库连接
        /// </summary>
        public void Open()
        {
            con.Open();
        }
        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void Close()
        {
            con.Close();
        }
    }
}
