using System;

namespace MessageCenter
{
	/// <summary>
	/// 回复消息事件委托
	/// </summary>
	public delegate void ReMsgEventHandler(object sender,ReMsgEventArgs e);

	/// <summary>
	/// 回复消息事件参数
	/// </summary>
	public class ReMsgEventArgs : EventArgs
	{
		private int mMsgID=0;
		private int mReNo=0;

		public ReMsgEventArgs(int msgid,int reno)
		{
			mMsgID=msgid;
			mReNo=reno;
		}

		/// <summary>
		/// 消息编号
		/// </summary>
		public int MsgID
		{
			get
			{
				return mMsgID;
			}
		}

		/// <summary>
		/// 消息回复次数编号
		/// </summary>
		public int ReNo
		{
			get
			{
				return mReNo;
			}
		}
	}
}
