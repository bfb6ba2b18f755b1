/*
 * Holds summary figures for a printout, namely product count and weight and the real, received and
 * returned money, as text properties that raise OnPropertyChanged with their own name when set.
 * Values are stored exactly as given, with no parsing or formatting.
 */
using ValriRa.common.model;

namespace ValriRa.settings.model
{
	public class PrintSummaryModel : NotifyPropertyChangedModel
	{
		private string _returnedMoney;

		private string _receivedMoney;

		private string _realMoney;

		private string _productCount;

		private string _productWeight;

		/// <summary>
		/// The setter notifies on every assignment, even when the value is unchanged.
		/// </summary>
		public string ProductCount
		{
			get
			{
				return _productCount;
			}
			set
			{
				_productCount = value;
				OnPropertyChanged("ProductCount");
			}
		}

		public string ProductWeight
		{
			get
			{
				return _productWeight;
			}
			set
			{
				_productWeight = value;
				OnPropertyChanged("ProductWeight");
			}
		}

		public string RealMoney
		{
			get
			{
				return _realMoney;
			}
			set
			{
				_realMoney = value;
				OnPropertyChanged("RealMoney");
			}
		}

		public string ReceivedMoney
		{
			get
			{
				return _receivedMoney;
			}
			set
			{
				_receivedMoney = value;
				OnPropertyChanged("ReceivedMoney");
			}
		}

		public string ReturnedMoney
		{
			get
			{
				return _returnedMoney;
			}
			set
			{
				_returnedMoney = value;
				OnPropertyChanged("ReturnedMoney");
			}
		}
	}
}
