/*
 * Wraps one SQL Server connection and one reusable SqlCommand for data access. Each constructor
 * opens the connection, using a string from SetStrConn or one passed in, then reads the operator
 * number from temp.xml in the startup folder. The constructors, SetStrConn, FillDataSet and
 * ReadData show failures in dialogs and carry on; UpdateDataSet, UpdateCommand and GetSingleValue
 * let exceptions reach the caller. Parameters set on SqlComm persist across statements, so callers
 * clear them around each use.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Windows.Forms;
using _3DES;

namespace MessageCenter
{
	/// <summary>
	/// 对数据库的操作类
	/// </summary>
	public class DBclass
	{
		/// <summary>
		/// Set by the latest FillDataSet; UpdateDataSet builds its commands from it.
		/// </summary>
		private SqlDataAdapter myda;
		private SqlCommandBuilder mycb;
		private SqlDataReader mydr;
		private SqlTransaction myTrans;
		private string mMessage="提示:";
		private SqlConnection myConn = new SqlConnection();
		private string strgh="";//操作员工号
		/// <summary>
		/// Shared by UpdateCommand, ReadData and GetSingleValue.
		/// </summary>
		private SqlCommand myCommand = new SqlCommand();
		/// <summary>
		/// 构造
		/// </summary>
		public DBclass()
		{
			// Runs before the try, so a config failure shows SetStrConn's own uncaptioned dialog.
			// The empty or partial string it returns then goes to Open.
			string Con_Str=SetStrConn();//从配置文件取得连接字符串
			string path=Application.StartupPath.ToString();
			string [] mylist=path.Split('\\');
			
			path="";
			// A failed Open or a missing temp.xml, Login or GH node is shown and swallowed,
			// leaving strgh empty.
			try
			{
				myConn.ConnectionString = Con_Str;
				myConn.Open();
				myCommand.Connection = myConn;
				// Rejoins the pieces, each with a trailing backslash: C:\App becomes C:\App\ and
				// then C:\App\temp.xml.
				for(int i=0;i<mylist.Length;i++)
				{
					path=path+mylist[i]+"\\";
				}
				path=path+"temp.xml";
				XmlDocument xmldoc=new XmlDocument();
				xmldoc.Load(path);
				XmlNode root=xmldoc.DocumentElement;
				XmlNode nodez=root.SelectSingleNode("Login");
				XmlNode nodec=nodez.SelectSingleNode("GH");
				strgh=nodec.InnerText.ToString();
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message.ToString(),mMessage,
					MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
			
		}
		/// <summary>
		/// 带参数的构造
		/// </summary>
		/// <param name="title">对话框标题</param>
		public DBclass(string title)
		{
			string Con_Str=SetStrConn();//从配置文件取得连接字符串
			mMessage=title;
			string path=Application.StartupPath.ToString();
			string [] mylist=path.Split('\\');
			
			path="";
			try
			{
				myConn.ConnectionString = Con_Str;
				myConn.Open();
				myCommand.Connection = myConn;
				for(int i=0;i<mylist.Length;i++)
				{
					path=path+mylist[i]+"\\";
				}
				path=path+"temp.xml";
				XmlDocument xmldoc=new XmlDocument();
				xmldoc.Load(path);
				XmlNode root=xmldoc.DocumentElement;
				XmlNode nodez=root.SelectSingleNode("Login");
				XmlNode nodec=nodez.SelectSingleNode("GH");
				strgh=nodec.InnerText.ToString();
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message.ToString(),mMessage,
					MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
			
		}
		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="conStr">数据库连接字符串</param>
		/// <param name="title">对话框标题</param>
		public DBclass(string conStr,string title)
		{
			mMessage=title;
		        
			string path=Application.StartupPath.ToString();
			string [] mylist=path.Split('\\');
			
			path="";
			try
			{
				myConn.ConnectionString = conStr;
				myConn.Open();
				myCommand.Connection = myConn;
				for(int i=0;i<mylist.Length;i++)
				{
					path=path+mylist[i]+"\\";
				}
				path=path+"temp.xml";
				XmlDocument xmldoc=new XmlDocument();
				xmldoc.Load(path);
				XmlNode root=xmldoc.DocumentElement;
				XmlNode nodez=root.SelectSingleNode("Login");
				XmlNode nodec=nodez.SelectSingleNode("GH");
				strgh=nodec.InnerText.ToString();
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message.ToString(),mMessage,
					MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}

		}
		/// <summary>
		/// 析构
		/// </summary>
		~DBclass()
		{
			// Finalizer closes the connection and ignores errors. No other member here closes it.
			try
			{
				myConn.Close();
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// 标题
		/// </summary>
		public string MessageTitle
		{
			get
			{
				return mMessage;
			}
			set
			{
				mMessage=value;
			}
		}
		/// <summary>
		/// 从配置文件得到对数据库操作的字符串
		/// </summary>
		/// <returns>连接字符串</returns>
		public string SetStrConn()
		{
			// Reads the Config element of DBConfig.xml beside the executable. IPAdd and DataBase
			// are used as written, UserID and PassWD are decrypted with TripleDesEncrypt, and the
			// timeout is 3 seconds.
			string path=Application.StartupPath.ToString();
			//路径字符串数组
			string [] mylist=path.Split('\\');
			//初始化
			string ConStr="";
			path="";
			for(int i=0;i<mylist.Length;i++)
			{
				path=path+mylist[i]+"\\";
			}
			//接口文件绝对路径
			path=path+"DBConfig.xml";
			//读配置文件
			try
			{
				XmlDocument xmldoc=new XmlDocument();
				xmldoc.Load(path);
				XmlNode root=xmldoc.DocumentElement;
				XmlNode node=root.SelectSingleNode("Config");
				XmlNode nodea=node.SelectSingleNode("IPAdd");//得到IP节点值
				XmlNode nodeb=node.SelectSingleNode("DataBase");//得到所需用的数据源
				XmlNode nodec=node.SelectSingleNode("UserID");//得到用户ID
				XmlNode noded=node.SelectSingleNode("PassWD");//得到密码
				TripleDesEncrypt des=new TripleDesEncrypt();
				ConStr="user id="+des.DecryptString(nodec.InnerText.ToString());
				ConStr=ConStr+";data source="+nodea.InnerText.ToString();
				ConStr=ConStr+";initial catalog="+nodeb.InnerText.ToString();
				ConStr=ConStr+";password="+des.DecryptString(noded.InnerText.ToString());
				ConStr=ConStr+";Connection Timeout=3";
				return ConStr;
			}
			catch(Exception ec)
			{
				// Returns whatever was assembled before the exception, which is empty if it came
				// before the first assignment.
				MessageBox.Show(ec.Message.ToString());
				return ConStr;
			}

		}

		/// <summary>
		/// 执行数据库查询
		/// </summary>
		/// <param name="strsql">查询语句</param>
		/// <param name="myds">返回数据集</param>
		/// <param name="strtablename">返回数据集中的表名</param>
		public void FillDataSet(string strsql,DataSet myds,string strtablename)
		{
			try
			{
				myda = new SqlDataAdapter(strsql, myConn);
				myda.Fill(myds, strtablename);	

			}
			catch(Exception er)
			{
				MessageBox.Show(er.Message.ToString(),mMessage,
					MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// 更新数据库数据.
		/// </summary>
		/// <param name="ds">数据集</param>
		/// <param name="tableName">要更新的表?</param>
		public void UpdateDataSet(DataSet ds,string tableName)
		{
			// SqlCommandBuilder derives its insert, update and delete commands from myda's select.
			// FillDataSet must therefore run first; with no prior fill, myda is null and this
			// throws.
			mycb = new SqlCommandBuilder(myda);
			myda.Update(ds,tableName);	
		}

		/// <summary>
		/// 直接更新数据库
		/// </summary>
		/// <param name="strsql">Sql语句</param>
		/// <returns>收影响的数据行数</returns>
		public int UpdateCommand(string strsql)
		{
			// Any parameters still on SqlComm are sent with this text.
			myCommand.CommandText=strsql;
			return myCommand.ExecuteNonQuery();
		}

		/// <summary>
		/// 读取数据库
		/// 数据流式读取
		/// </summary>
		/// <param name="strsql">Sql语句</param>
		/// <returns>SqlData流</returns>
		public SqlDataReader ReadData(string strsql)
		{
			try
			{
				myCommand.CommandText=strsql;
				// The open reader occupies myConn until the caller closes it. By default, no other
				// command can run on the connection meanwhile.
				mydr=myCommand.ExecuteReader();
				return mydr;
			}
			catch(Exception er)
			{
				MessageBox.Show(er.Message.ToString(),mMessage,
					MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
				return null;
			}
		}

		/// <summary>
		/// 返回第一行第一列的数据值
		/// </summary>
		/// <param name="strsql">Sql语句</param>
		/// <returns>返回数据值</returns>
		public object GetSingleValue(string strsql)
		{
			// ExecuteScalar returns null for no rows and DBNull for a NULL first column.
			myCommand.CommandText=strsql;
			return myCommand.ExecuteScalar();
		}


		/// <summary>
		/// 得到操作员工号
		/// </summary>
		/// <returns>字符串</returns>
		public string GetLoginGH()
		{
			return strgh;
		}

		/// <summary>
		/// 得到数据库连接对象
		/// </summary>
		public SqlConnection SqlCon
		{
			get
			{
				return myConn;
			}
		}

		/// <summary>
		/// 事务
		/// </summary>
		public SqlTransaction SqlTrans
		{
			get
			{
				return myTrans;
			}

			set
			{
				myTrans = value;
			}
		}

		/// <summary>
		/// 得到数据库操作对象
		/// </summary>
		public SqlCommand SqlComm
		{
			get
			{
				return myCommand;
			}
		}
		/// <summary>
		/// 得到系统时间
		/// </summary>
		/// <returns>字符串</returns>
		public string GetDate()
		{
			string strsql="select convert (varchar(20),getdate(),120)";
			// Style 120 gives yyyy-mm-dd hh:mi:ss from the database server's clock, not the local
			// one.
			return (string)GetSingleValue(strsql);
		}

	}
}
