using System;
namespace ValriRa.pay.model
{
	/// <summary>
	/// xyk.pay:付款
	/// </summary>
	public class Pay
	{
		/// <summary>
		/// No setter checks or changes its value, so nulls, empty strings and any State byte
		/// outside the two documented values are stored unchanged.
		/// </summary>
		private string _payMode;
		/// <summary>
		/// Nullable, so a record with no amount reads as null rather than zero; totals must decide
		/// how to count it.
		/// </summary>
		private decimal? _money;
		private string _id;
		private int? _px;
		private string _orderId;
		private string _documentType;
		private byte? _state;
		private DateTime? _createdTime;
		private string _createdUser;
		/// <summary>
		///Id(Primary Key)
		/// </summary>
		public string Id
		{
			get{ return _id; }
			set{ _id=value;}
		}
		/// <summary>
		/// px
		/// </summary>
		public int? Px
		{
			get{ return _px; }
			set{ _px=value;}
		}
		/// <summary>
		/// orderId:单据表主键
		/// </summary>
		public string OrderId
		{
			get{ return _orderId; }
			set{ _orderId=value;}
		}
		/// <summary>
		/// documentType:单据类型
		/// </summary>
		public string DocumentType
		{
			get{ return _documentType; }
			set{ _documentType=value;}
		}
		/// <summary>
		/// state:状态 1已支付 2回款
		/// </summary>
		public byte? State
		{
			get{ return _state; }
			set{ _state=value;}
		}
		/// <summary>
		/// payMode:支付方式
		/// </summary>
		public string PayMode
		{
			get{ return _payMode; }
			set{ _payMode=value;}
		}
		/// <summary>
		/// money:支付金额
		/// </summary>
		public decimal? Money
		{
			get{ return _money; }
			set{ _money=value;}
		}
		/// <summary>
		/// created_time
		/// </summary>
		public DateTime? CreatedTime
		{
			get{ return _createdTime; }
			set{ _createdTime=value;}
		}
		/// <summary>
		/// created_user
		/// </summary>
		public string CreatedUser
		{
			get{ return _createdUser; }
			set{ _createdUser=value;}
		}
	}
}
