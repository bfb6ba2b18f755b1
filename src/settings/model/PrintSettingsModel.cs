/*
 * Holds the user's print options as bindable properties and keeps them in step with PrintConfig
 * key/value entries. Each setter stores its field, passes a string value to PrintConfig.Set under
 * a fixed key, and raises OnPropertyChanged so bound views refresh. SetDefaultFromPrintConfigList
 * goes the other way: it copies stored entries straight into the backing fields without calling
 * the setters, so loading neither writes keys back nor raises notifications. Some options are
 * linked: horizontal and vertical are kept opposite, wide and normal ticket modes exclude each
 * other, and choosing a print size also sets the font size. The static members build image paths
 * from TenantInfoCache and check whether those files exist on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValriRa.common.cache;
using ValriRa.common.model;
using ValriRa.print.model;

namespace ValriRa.settings.model
{
	public class PrintSettingsModel : NotifyPropertyChangedModel
	{
		/// <summary>
		/// Print count kept as text; it is loaded and stored as the raw config string with no
		/// numeric check.
		/// </summary>
		private string _printTimes = "1";

		/// <summary>
		/// Size level "1", "2" or "3"; the default "3" matches the default font size "15" that the
		/// PrintSize setter pairs with it.
		/// </summary>
		private string _printSize = "3";

		private string _printWideSize = "15";

		private string _printFontSize = "15";

		private bool _printTenantAddress = true;

		private bool _printTenantTelephone = true;

		private bool _printTenantMobilePhone = true;

		private bool _printTenantSkCode = true;

		private bool _printTenantWmCode = true;

		/// <summary>
		/// _printWide and _printNormal stand for the two values of the single print_ticket_mode
		/// key, so they start as opposites.
		/// </summary>
		private bool _printWide = false;

		private bool _printNormal = true;

		/// <summary>
		/// Orientation pair that the setters keep opposite, starting with horizontal on.
		/// </summary>
		private bool _printVertical = false;

		private bool _printHorizontal = true;

		private bool _printSaleCount = true;

		private bool _printSalePrice = true;

		private bool _printSaleMoney = true;

		private bool _printXs = true;

		private bool _printSj = true;

		private bool _printXj = true;

		private bool _printHs = true;

		private bool _printSz = true;

		private bool _printJs = true;

		private bool _printYtk = true;

		private bool _printKz = true;

		private bool _printPd = true;

		private bool _printModify = true;

		private bool _printZf = true;

		private bool _doPrint;

		private string _printerName;

		/// <summary>
		/// Cache for WmImageSource; it stays null until a non-blank URL is found, so a blank URL is
		/// looked up again on every read.
		/// </summary>
		private static string _wmImageSource = null;

		/// <summary>
		/// Built fresh on each read from the application base directory, a fixed images folder and
		/// the tenant's DefaultSkLink, so a change to the cached tenant link shows up at once.
		/// </summary>
		public static string SkImageSource
		{
			get
			{
				return AppDomain.CurrentDomain.BaseDirectory + "Resources/images/" + TenantInfoCache.TenantInfo.DefaultSkLink;
			}
		}

		public static string WmImageSource
		{
			get
			{
				if (_wmImageSource != null)
				{
					return _wmImageSource;
				}
				// Only the file name after the last slash is kept and placed under the local
				// wxacode folder: for "a/b/c.png" num is 3 and the path ends in
				// "Resources/wxacode/c.png". With no slash, num is -1 and the whole string is
				// used.
				string wxacodeUrl = TenantInfoCache.TenantInfo.WxacodeUrl;
				if (!string.IsNullOrWhiteSpace(wxacodeUrl))
				{
					int num = wxacodeUrl.LastIndexOf("/", StringComparison.Ordinal);
					_wmImageSource = AppDomain.CurrentDomain.BaseDirectory + "Resources/wxacode/" + wxacodeUrl.Substring(num + 1);
				}
				return _wmImageSource;
			}
		}

		/// <summary>
		/// True only when the computed path names a file that exists on disk at the moment of the
		/// read.
		/// </summary>
		public static bool IsSkCodeExist
		{
			get
			{
				if (SkImageSource != null && File.Exists(SkImageSource))
				{
					return true;
				}
				return false;
			}
		}

		public static bool IsWmCodeExist
		{
			get
			{
				if (WmImageSource != null && File.Exists(WmImageSource))
				{
					return true;
				}
				return false;
			}
		}

		public bool PrintHorizontal
		{
			get
			{
				return _printHorizontal;
			}
			set
			{
				// Vertical is set to the opposite value, and both keys and both notifications are
				// issued, so a view bound to either option stays consistent.
				_printHorizontal = value;
				_printVertical = !value;
				PrintConfig.Set("print_horizontal", _printHorizontal ? "1" : "0");
				PrintConfig.Set("print_vertical", _printHorizontal ? "0" : "1");
				OnPropertyChanged("PrintHorizontal");
				OnPropertyChanged("PrintVertical");
			}
		}

		public bool PrintVertical
		{
			get
			{
				return _printVertical;
			}
			set
			{
				// Mirror of PrintHorizontal: both keys are written, so the stored pair always
				// disagrees after a user change.
				_printVertical = value;
				_printHorizontal = !value;
				PrintConfig.Set("print_vertical", _printVertical ? "1" : "0");
				PrintConfig.Set("print_horizontal", _printVertical ? "0" : "1");
				OnPropertyChanged("PrintHorizontal");
				OnPropertyChanged("PrintVertical");
			}
		}

		public bool PrintTenantAddress
		{
			get
			{
				return _printTenantAddress;
			}
			set
			{
				_printTenantAddress = value;
				// Booleans are stored as "1" or "0"; SetValueFromPrintConfig treats only "1" as
				// true.
				PrintConfig.Set("print_tenant_address", _printTenantAddress ? "1" : "0");
				OnPropertyChanged("PrintTenantAddress");
			}
		}

		public bool PrintTenantTelephone
		{
			get
			{
				return _printTenantTelephone;
			}
			set
			{
				_printTenantTelephone = value;
				PrintConfig.Set("print_tenant_telephone", _printTenantTelephone ? "1" : "0");
				OnPropertyChanged("PrintTenantTelephone");
			}
		}

		public bool PrintTenantMobilePhone
		{
			get
			{
				return _printTenantMobilePhone;
			}
			set
			{
				_printTenantMobilePhone = value;
				PrintConfig.Set("print_tenant_mobile_phone", _printTenantMobilePhone ? "1" : "0");
				OnPropertyChanged("PrintTenantMobilePhone");
			}
		}

		public bool PrintTenantSkCode
		{
			get
			{
				return _printTenantSkCode;
			}
			set
			{
				_printTenantSkCode = value;
				PrintConfig.Set("print_tenant_sk_code", _printTenantSkCode ? "1" : "0");
				OnPropertyChanged("PrintTenantSkCode");
			}
		}

		public bool PrintTenantWmCode
		{
			get
			{
				return _printTenantWmCode;
			}
			set
			{
				_printTenantWmCode = value;
				PrintConfig.Set("print_tenant_wm_code", _printTenantWmCode ? "1" : "0");
				OnPropertyChanged("PrintTenantWmCode");
			}
		}

		public bool PrintXs
		{
			get
			{
				return _printXs;
			}
			set
			{
				_printXs = value;
				PrintConfig.Set("print_xs", _printXs ? "1" : "0");
				OnPropertyChanged("PrintXs");
			}
		}

		public bool PrintSj
		{
			get
			{
				return _printSj;
			}
			set
			{
				_printSj = value;
				PrintConfig.Set("print_sj", _printSj ? "1" : "0");
				OnPropertyChanged("PrintSj");
			}
		}

		public bool PrintXj
		{
			get
			{
				return _printXj;
			}
			set
			{
				_printXj = value;
				PrintConfig.Set("print_xj", _printXj ? "1" : "0");
				OnPropertyChanged("PrintXj");
			}
		}

		public bool PrintHs
		{
			get
			{
				return _printHs;
			}
			set
			{
				_printHs = value;
				PrintConfig.Set("print_hs", _printHs ? "1" : "0");
				OnPropertyChanged("PrintHs");
			}
		}

		public bool PrintSz
		{
			get
			{
				return _printSz;
			}
			set
			{
				_printSz = value;
				PrintConfig.Set("print_sz", _printSz ? "1" : "0");
				OnPropertyChanged("PrintSz");
			}
		}

		public bool PrintJs
		{
			get
			{
				return _printJs;
			}
			set
			{
				_printJs = value;
				PrintConfig.Set("print_js", _printJs ? "1" : "0");
				OnPropertyChanged("PrintJs");
			}
		}

		public bool PrintYtk
		{
			get
			{
				return _printYtk;
			}
			set
			{
				_printYtk = value;
				PrintConfig.Set("print_ytk", _printYtk ? "1" : "0");
				OnPropertyChanged("PrintYtk");
			}
		}

		public bool PrintKz
		{
			get
			{
				return _printKz;
			}
			set
			{
				_printKz = value;
				PrintConfig.Set("print_kz", _printKz ? "1" : "0");
				OnPropertyChanged("PrintKz");
			}
		}

		public bool PrintPd
		{
			get
			{
				return _printPd;
			}
			set
			{
				_printPd = value;
				PrintConfig.Set("print_pd", _printPd ? "1" : "0");
				OnPropertyChanged("PrintPd");
			}
		}

		public bool PrintModify
		{
			get
			{
				return _printModify;
			}
			set
			{
				_printModify = value;
				PrintConfig.Set("print_modify", _printModify ? "1" : "0");
				OnPropertyChanged("PrintModify");
			}
		}

		public bool PrintZf
		{
			get
			{
				return _printZf;
			}
			set
			{
				_printZf = value;
				PrintConfig.Set("print_zf", _printZf ? "1" : "0");
				OnPropertyChanged("PrintZf");
			}
		}

		public bool PrintSalePrice
		{
			get
			{
				return _printSalePrice;
			}
			set
			{
				_printSalePrice = value;
				PrintConfig.Set("print_sale_price", _printSalePrice ? "1" : "0");
				OnPropertyChanged("PrintSalePrice");
			}
		}

		public bool PrintSaleMoney
		{
			get
			{
				return _printSaleMoney;
			}
			set
			{
				_printSaleMoney = value;
				PrintConfig.Set("print_sale_money", _printSaleMoney ? "1" : "0");
				OnPropertyChanged("PrintSaleMoney");
			}
		}

		public bool DoPrint
		{
			get
			{
				return _doPrint;
			}
			set
			{
				_doPrint = value;
				PrintConfig.Set("do_print", _doPrint ? "1" : "0");
				OnPropertyChanged("DoPrint");
			}
		}

		public string PrinterName
		{
			get
			{
				return _printerName;
			}
			set
			{
				_printerName = value;
				// The name is passed to PrintConfig.Set as given, including null.
				PrintConfig.Set("printer_name", _printerName);
				OnPropertyChanged("PrinterName");
			}
		}

		public string PrintSize
		{
			get
			{
				return _printSize;
			}
			set
			{
				// Equal values are skipped, so choosing the same size again leaves a hand-set font
				// size untouched.
				if (!(_printSize == value))
				{
					_printSize = value;
					// The font size goes through its property, so it is also written under
					// print_font_size and notified; for example "2" gives "13.5". Values other
					// than "1" to "3" store the size but leave the font size as it was.
					if (_printSize == "1")
					{
						PrintFontSize = "12";
					}
					else if (_printSize == "2")
					{
						PrintFontSize = "13.5";
					}
					else if (_printSize == "3")
					{
						PrintFontSize = "15";
					}
					PrintConfig.Set("print_size", _printSize);
					OnPropertyChanged("PrintSize");
				}
			}
		}

		public string PrintWideSize
		{
			get
			{
				return _printWideSize;
			}
			set
			{
				// Equal values are ignored, so no write or notification happens.
				if (!(_printWideSize == value))
				{
					_printWideSize = value;
					PrintConfig.Set("print_wide_size", _printWideSize);
					OnPropertyChanged("PrintWideSize");
				}
			}
		}

		public string PrintTimes
		{
			get
			{
				return _printTimes;
			}
			set
			{
				_printTimes = value;
				PrintConfig.Set("print_times", _printTimes);
				OnPropertyChanged("PrintTimes");
			}
		}

		public bool PrintWide
		{
			get
			{
				return _printWide;
			}
			set
			{
				_printWide = value;
				// Only a true value writes the mode and clears the normal flag; both notifications
				// are raised either way so the paired options refresh.
				if (_printWide)
				{
					PrintConfig.Set("print_ticket_mode", "w");
					_printNormal = false;
				}
				OnPropertyChanged("PrintWide");
				OnPropertyChanged("PrintNormal");
			}
		}

		public bool PrintNormal
		{
			get
			{
				return _printNormal;
			}
			set
			{
				_printNormal = value;
				// Same rule as PrintWide, with "n" as the stored mode.
				if (_printNormal)
				{
					PrintConfig.Set("print_ticket_mode", "n");
					_printWide = false;
				}
				OnPropertyChanged("PrintNormal");
				OnPropertyChanged("PrintWide");
			}
		}

		public string PrintFontSize
		{
			get
			{
				return _printFontSize;
			}
			set
			{
				_printFontSize = value;
				PrintConfig.Set("print_font_size", _printFontSize);
				OnPropertyChanged("PrintFontSize");
			}
		}

		public void SetDefaultFromPrintConfigList(List<PrintConfig> printConfigs)
		{
			// A null or empty list leaves every field at its current value.
			if (printConfigs == null || printConfigs.Count == 0)
			{
				return;
			}
			// Entries are applied in order, so a later entry with the same key overwrites an
			// earlier one.
			foreach (PrintConfig printConfig in printConfigs)
			{
				SetValueFromPrintConfig(printConfig);
			}
		}

		public bool PrintSaleCount
		{
			get
			{
				return _printSaleCount;
			}
			set
			{
				_printSaleCount = value;
				PrintConfig.Set("print_sale_count", _printSaleCount ? "1" : "0");
				OnPropertyChanged("PrintSaleCount");
			}
		}

		private void SetValueFromPrintConfig(PrintConfig printConfig)
		{
			// Null entries are skipped, and keys not matched below are ignored.
			if (printConfig == null)
			{
				return;
			}
			// Fields are assigned directly rather than through the setters, so loading does not
			// call PrintConfig.Set, raise notifications, or apply the size-to-font mapping of
			// PrintSize.
			switch (printConfig.Key)
			{
			case "print_xs":
				// Any value other than "1", including null, reads as false.
				_printXs = printConfig.Value == "1";
				break;
			case "print_sj":
				_printSj = printConfig.Value == "1";
				break;
			case "print_xj":
				_printXj = printConfig.Value == "1";
				break;
			case "print_hs":
				_printHs = printConfig.Value == "1";
				break;
			case "print_sz":
				_printSz = printConfig.Value == "1";
				break;
			case "print_js":
				_printJs = printConfig.Value == "1";
				break;
			case "print_ytk":
				_printYtk = printConfig.Value == "1";
				break;
			case "print_kz":
				_printKz = printConfig.Value == "1";
				break;
			case "print_pd":
				_printPd = printConfig.Value == "1";
				break;
			case "print_modify":
				_printModify = printConfig.Value == "1";
				break;
			case "print_zf":
				_printZf = printConfig.Value == "1";
				break;
			case "do_print":
				_doPrint = printConfig.Value == "1";
				break;
			case "print_vertical":
				_printVertical = printConfig.Value == "1";
				break;
			case "print_horizontal":
				_printHorizontal = printConfig.Value == "1";
				break;
			case "print_tenant_address":
				_printTenantAddress = printConfig.Value == "1";
				break;
			case "print_tenant_telephone":
				_printTenantTelephone = printConfig.Value == "1";
				break;
			case "print_tenant_mobile_phone":
				_printTenantMobilePhone = printConfig.Value == "1";
				break;
			case "print_tenant_sk_code":
				_printTenantSkCode = printConfig.Value == "1";
				break;
			case "print_tenant_wm_code":
				_printTenantWmCode = printConfig.Value == "1";
				break;
			case "print_sale_count":
				_printSaleCount = printConfig.Value == "1";
				break;
			case "print_sale_price":
				_printSalePrice = printConfig.Value == "1";
				break;
			case "print_sale_money":
				_printSaleMoney = printConfig.Value == "1";
				break;
			case "print_times":
				// Text options take the stored value unchanged.
				_printTimes = printConfig.Value;
				break;
			case "print_size":
				_printSize = printConfig.Value;
				break;
			case "printer_name":
				_printerName = printConfig.Value;
				break;
			case "print_font_size":
				_printFontSize = printConfig.Value;
				break;
			case "print_wide_size":
				_printWideSize = printConfig.Value;
				break;
			case "print_ticket_mode":
				// Any mode other than "w", including null, selects normal, so the two flags always
				// end up opposite after this key.
				if (printConfig.Value == "w")
				{
					_printWide = true;
					_printNormal = false;
				}
				else
				{
					_printWide = false;
					_printNormal = true;
				}
				break;
			}
		}
	}
}
