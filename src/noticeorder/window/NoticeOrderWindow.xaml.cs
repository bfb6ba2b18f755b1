/*
 * Shows the first pending notice order (state 2) so the user can accept, reject or print it, and
 * moves on to the next one until none are left. Render is the single refresh path. It reads the
 * pending count and the first order id from NoticeOrderService, then either hides the window or
 * loads the order's header into the bound wrapper and its lines into the list. DoShow and DoHide
 * only act after this class's Show has created the shade window.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.main.window;
using ValriRa.noticeorder.model;
using ValriRa.noticeorder.service;
using ValriRa.print.utils;

namespace ValriRa.noticeorder.window
{
    /// <summary>
    /// NoticeOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NoticeOrderWindow : Window
   {
        private readonly NoticeOrderWrapper _noticeOrderWrapper = new NoticeOrderWrapper();
        /// <summary>
        /// The order currently shown. Render compares its Id to avoid reloading the same order, and
        /// the status buttons send its Id.
        /// </summary>
        private NoticeOrder _noticeOrder;
        private readonly ObservableCollection<NoticeOrderDetail> _observableCollection = new ObservableCollection<NoticeOrderDetail>();

        private ShadeWindow _shadeWindow;
        public NoticeOrderWindow(Window owner)
        {
            InitializeComponent();
         this.Owner = owner;
            // Size scales with the BasicFontSize resource: a size of 16 gives a 416 by 592 window.
            // The window is then centred within the left 78% of the primary screen's width, and
            // vertically on its height.
            double size = (double)Application.Current.Resources["BasicFontSize"];
            this.Width = size*26;
            this.Height = size * 37;
            this.Left = (SystemParameters.PrimaryScreenWidth*0.78 - this.Width) / 2;
            this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
            MainPanel.DataContext = _noticeOrderWrapper;
            ProductListBox.ItemsSource = _observableCollection;
         
            // Runs before Show, while _shadeWindow is still null, so on this first pass DoShow and
            // DoHide change nothing and only the data is loaded.
            Render();
        }
      private void Render()
        {
            Dispatcher?.Invoke(() =>
            {
            
                // The count is refreshed on every call, even when the early return below leaves
                // the shown order untouched.
                _noticeOrderWrapper.OrderCount = NoticeOrderService.SelectCountByState(2);
                if (_noticeOrderWrapper.OrderCount == 0)
                {
                    DoHide();

                }
                else
                {
                    DoShow();
                    var orderId = NoticeOrderService.SelectFirstOrderIdByState(2);
                    if (_noticeOrder!=null && orderId == _noticeOrder.Id)
                    {
                    return;
                    }
               
                _observableCollection.Clear();
                _noticeOrder = NoticeOrderService.SelectNoticeOrderWithDetailsById(orderId);
                SetNoticeOrderValue(_noticeOrder);  
                foreach(var item in _noticeOrder.ProductList)
                    {
                        _observableCollection.Add(item);
                    }
                }

            });

        }
      
      private void SetNoticeOrderValue(NoticeOrder noticeOrder)
      { 
            // A missing creation time formats as the default DateTime, 0001-01-01 00:00:00.
            _noticeOrderWrapper.CreatedTimeAsString = noticeOrder.CreatedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            _noticeOrderWrapper.Address = noticeOrder.Address;
            // A blank VipCode, or 0000, is treated as no member. The line then shows a nickname,
            // preferring AliasName over NickName, with an extra prefix for the WM device.
            // Otherwise it shows the member name and phone.
            if (string.IsNullOrWhiteSpace(noticeOrder.VipCode) || noticeOrder.VipCode == "0000")
            {
               if (noticeOrder.Device == DeviceEnum.WM.getCode())
               {
                  _noticeOrderWrapper.VipInfo = "微信下单 昵称:"+ (string.IsNullOrWhiteSpace(noticeOrder.AliasName) ? noticeOrder.NickName : noticeOrder.AliasName);
               }
               else
               {
                  _noticeOrderWrapper.VipInfo = "昵称:" + (string.IsNullOrWhiteSpace(noticeOrder.AliasName) ? noticeOrder.NickName : noticeOrder.AliasName);
               }
            }
            else
            {
               _noticeOrderWrapper.VipInfo = noticeOrder.VipName + " 手机:" + noticeOrder.VipMobilePhone;
            }
            if (!string.IsNullOrWhiteSpace(noticeOrder.Description))
            {
                // "| |" 为分隔符，在customerNoticeService里使用到
                _noticeOrderWrapper.Description = noticeOrder.Description.Replace("| |", " ");
            }
            else
            {
                _noticeOrderWrapper.Description = string.Empty;
            }
            _noticeOrderWrapper.OrderCode = noticeOrder.OrderCode;
      }
        public void UpdateOrderCount()
      {
         Render();
      }
      private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
      {
         DragMove();
      }

      private async void Reject_Click(object sender, RoutedEventArgs e)
      {
         // Render runs after the await whether or not the send succeeded. On failure, the local
         // row survives, so the same order stays first and Render returns early with it still
         // shown. On success, the next pending order loads, or the window hides.
         await ChangeOrderStatus(0);
         Render();
      }

      private async void Ok_Click(object sender, RoutedEventArgs e)
      {
         await ChangeOrderStatus(1);
         Render();
      }

      /// <param name="status">0=拒绝 /1=接收 /2=配货完成</param>
      private async Task ChangeOrderStatus(byte status)
      {
            // The PATCH carries only Id and State. The local row is deleted only once the server
            // takes the status; a failed send shows the error and keeps the order.
            var order = new NoticeOrder() { Id = this._noticeOrder.Id, State = status };

            // Task.Run keeps the HTTP call off the UI thread.
            var result = await Task.Run(() => ByHttpClient.Patch<NoticeOrder>("/tenant/notice-orders", order));
            if (result.Code != "1")
            {
                ByHttpClient.HandleErrorMessage(result, this);
                return;
            }

            NoticeOrderService.DeleteById(order.Id);

      }

      /// <summary>
      /// Closes this window and then its owner, which after Show is the shade window rather than
      /// the window passed to the constructor.
      /// </summary>
      public void DoClose()
      { 
         this.Visibility = Visibility.Hidden;
         _noticeOrder = null;
         _observableCollection.Clear();
         Close();
            Owner.Close();
      }

      public void DoShow()
      {
         if (_shadeWindow != null)
         {
            _shadeWindow.Visibility = Visibility.Visible;
            this.Visibility = Visibility.Visible;
         }
         
      }

      public void DoHide()
      {
         if (_shadeWindow != null)
         {
            _shadeWindow.Visibility = Visibility.Hidden;
            this.Visibility = Visibility.Hidden;
            // Activation returns to the original owner only if this window was active.
            if (this.IsActive)
            {
                Owner.Owner.Activate();
            }
         }
            
      }

      /// <summary>
      /// Hides Window.Show with new, so a caller holding only a Window reference gets the base
      /// method and no shade window.
      /// </summary>
      public new void Show()
      {
         _shadeWindow = new ShadeWindow() { Owner = this.Owner };
         _shadeWindow.Show();
         // Making the shade the owner keeps this window above it, and DoHide's Owner.Owner then
         // resolves to the original owner.
         this.Owner = _shadeWindow;
         base.Show();
      }

        private void Print_OnClick(object sender, RoutedEventArgs e)
        {
            if (!PrintUtils.CanPrint(this))
            {
                return;
            }
            PrintUtils.PrintOrder(_noticeOrder, true); 
        }
    }
}
