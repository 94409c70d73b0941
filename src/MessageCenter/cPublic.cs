using System;

namespace MessageCenter
{
	/// <summary>
	/// 公用函数
	/// </summary>
	public class cPublic
	{
		/// <summary>
		/// 得到字符串的字节数(按GB2312计:英文1个,中文2个)
		/// </summary>
		/// <param name="str">字符串</param>
		/// <returns>字节数</returns>
		public static int GetStrBytes(string str)
		{
			int len=0;
			foreach(char c in str)
			{
				len=len+(c<128?1:2);
			}
			return len;
		}
	}
}
