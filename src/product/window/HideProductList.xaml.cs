/*
 * Shows the hidden products passed in by the caller in a modal list and lets the user re-enable
 * them one at a time or all at once. Each re-enable sends a batch PATCH with EnableFlag 1 on a
 * worker thread, then mirrors the change into the local SQLite store. A shared busy flag keeps a
 * second request from starting while one is still running. The window sits above a shade window
 * that it creates in ShowDialog, and closing it closes the shade too.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ValriRa.app;
using ValriRa.common;
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.product.model;
using ValriRa.sale.model;

namespace ValriRa.product.window
{
    /// <summary>
    /// HideProductList.xaml 的交互逻辑
    /// </summary>
    public partial class HideProductList : Window
    {
        /// <summary>
        /// 被隐藏的商品数据源
        /// </summary>
        private readonly ObservableCollection<Product> _observedProductList = new ObservableCollection<Product>();

        /// <summary>
        /// The caller's list. It is read only once, on load, to fill the observable collection that
        /// the grid shows.
        /// </summary>
        private readonly List<Product> _productList;

        /// <summary>
        /// Created in ShowDialog and set as this window's Owner, so DoClose reaches it through
        /// Owner.
        /// </summary>
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// Set while a restore request is running, so extra clicks are ignored until the finally
        /// block clears it.
        /// </summary>
        private volatile bool _isOnShowProduct = false;
        /// <summary>
        ///     被隐藏的商品列表构造函数
        /// </summary>
        public HideProductList(Window owner, List<Product> productList)
        {
            this.InitializeComponent();
            this.Owner = owner;
            var lFontSize2 = (double)Application.Current.Resources["LFontSize2"];
            // Size scales with the LFontSize2 resource: at 20 the window is 565.2 wide and about
            // 774.3 high.
            var width = lFontSize2 * 28.26;
            var height = width * 1.37;
            this.Width = width;
            this.Height = height;
            // Centers the window within the left 82% of the primary screen: for 1920 wide that
            // gives (1574.4 - 565.2) / 2 = 504.6.
            this.Left = (SystemParameters.PrimaryScreenWidth * 0.82 - width) / 2;
            this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
            this._productList = productList;
            ProductList.ItemsSource = this._observedProductList;
        }
        /// <summary>
        /// 窗体已加载事件
        /// </summary>
        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // With a null or empty list the grid stays empty.
            if (this._productList == null || this._productList.Count == 0)
                return;
            long i = 0;
            foreach (var product in this._productList)
            {
                // Numbers the rows from 1 in list order, writing Index onto the caller's Product
                // objects.
                product.Index = ++i;
                this._observedProductList.Add(product);
            }
        }
        /// <summary>
        /// 显示全部商品
        /// </summary>
        private void ShowAllProduct_OnClick(object sender, RoutedEventArgs e)
        {
            MessageWindow messageWindow =
                new MessageWindow("确认全部恢复显示！", true, false, this, MessageType.Info);
            // The restore runs only if the user confirms.
            messageWindow.ConfirmButtonClick += this.ShowAllProduct;
            messageWindow.ShowDialog(false, true, 0);
        }

        /// <summary>
        /// 显示全部商品
        /// </summary>
        private async void ShowAllProduct()
        {
            try
            {
                if (!this._isOnShowProduct)
                {
                    this._isOnShowProduct = true;
                    if (this._observedProductList != null && this._observedProductList.Count > 0)
                    {
                        // Builds two parallel lists: the HTTP payload and the local database
                        // update, each carrying only Id and EnableFlag.
                        var postProduct = new List<PostProduct>(this._observedProductList.Count);
                        var dbProduct = new List<Product>(this._observedProductList.Count);
                        foreach (var product in this._observedProductList)
                        {
                            var sProduct = new PostProduct
                            {
                                Id = product.Id,
                                EnableFlag = 1
                            };
                            postProduct.Add(sProduct);
                            dbProduct.Add(new Product
                            {
                                Id = product.Id,
                                EnableFlag = 1
                            });
                        }
                        LoadingWindow.Current.Show(this);
                        // The PATCH runs off the UI thread, and the await resumes on the UI thread
                        // to update windows.
                        var result = await Task.Run(() => ByHttpClient.Patch<int>("/tenant/products/batch", postProduct));
                        LoadingWindow.Current.Hide();
                        // A Code of "1" is treated as success. A local database failure is only
                        // logged, and the window still closes.
                        if (result.Code == "1")
                        {
                            //更新本地数据库
                            try
                            {
                                SqliteHelper.Instance.Update(dbProduct);
                            }
                            catch (Exception exception)
                            {
                                App.log.Error(exception.Message);
                                App.log.Error(exception.StackTrace);
                            }
                            this.DoClose();
                        }
                        else
                        {
                            // On failure the shared handler reports the result and the window
                            // stays open with its list unchanged.
                            ByHttpClient.HandleErrorMessage(result, this);
                        }
                    }
                }
            }
            finally
            {
                // Hides the loading window again even if the request threw.
                LoadingWindow.Current.Hide();
                this._isOnShowProduct = false;
            }
        }

        /// <summary>
        ///  鼠标按下
        /// </summary>
        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Hides Window.ShowDialog. The shade window is owned by the original owner, then this
        /// window is re-owned by the shade. DoClose depends on this chain, so the window must be
        /// opened through this method.
        /// </summary>
        public void ShowDialog()
        {
            this._shadeWindow = new ShadeWindow()
            {
                Owner = this.Owner
            };
            this._shadeWindow.Show();
            this.Owner = this._shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        /// 关闭页面
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DoClose();
        }

        /// <summary>
        ///  关闭按钮点击后
        /// </summary>
        private void DoClose()
        {
            _observedProductList.Clear();
            // Owner is the shade here, so Owner.Owner is the original window, activated so it
            // regains focus after both close.
            var ownerOwner = this.Owner.Owner;
            ownerOwner?.Activate();
            this.Close();
            this.Owner.Close();
        }
        /// <summary>
        /// 回复显示商品点击事件
        /// </summary>
        private void ShowProduct_OnClick(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the row's Product. If the Tag is not a Product, "as" yields
            // null, and DoShowProduct skips null.
            var product = ((Button)sender).Tag as Product;
            this.DoShowProduct(product);
        }

        /// <summary>
        /// 回复显示商品
        /// </summary>
        private async void DoShowProduct(Product product)
        {
            try
            {
                if (!this._isOnShowProduct)
                {
                    this._isOnShowProduct = true;
                    if (product != null)
                    {
                        var postProduct = new List<PostProduct>
                        {
                            new PostProduct
                            {
                                Id=product.Id,
                                EnableFlag = 1
                            }
                        };
                        LoadingWindow.Current.Show(this);
                        var result = await Task.Run(() => ByHttpClient.Patch<int>("/tenant/products/batch", postProduct));
                        LoadingWindow.Current.Hide();
                        if (result.Code == "1")
                        {
                            //更新本地数据库
                            try
                            {
                                // Updates only the one restored product in the local store.
                                SqliteHelper.Instance.Update(new Product { Id = product.Id, EnableFlag = 1 });
                            }
                            catch (Exception exception)
                            {
                                App.log.Error(exception.Message);
                                App.log.Error(exception.StackTrace);
                            }
                            // Drops the restored row from the grid at once.
                            if (this._observedProductList != null)
                                this._observedProductList.Remove(product);
                            // True when the collection is empty or null. Closing is posted at
                            // ApplicationIdle, so it runs after the current handler and the
                            // finally block finish.
                            if (!(this._observedProductList?.Count > 0))
                                this.Dispatcher?.BeginInvoke(new Action(this.DoClose), DispatcherPriority.ApplicationIdle);
                        }
                        else
                        {
                            ByHttpClient.HandleErrorMessage(result, this);
                        }
                    }
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                this._isOnShowProduct = false;
            }
        }
    }
}
