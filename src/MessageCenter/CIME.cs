using System;
using System.Windows.Forms;

namespace MessageCenter
{
	/// <summary>
	/// 输入法控制
	/// </summary>
	public class CIME
	{
		/// <summary>
		/// 打开窗体中文本框的输入法
		/// </summary>
		/// <param name="frm">窗体</param>
		public static void SetIme(Control frm)
		{
			foreach(Control ctl in frm.Controls)
			{
				if(ctl is TextBoxBase)
				{
					ctl.ImeMode=ImeMode.On;
				}
				SetIme(ctl);
			}
		}
	}
}
