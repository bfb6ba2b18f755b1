using System.Windows;

namespace ValriRa.confirm.window;

public partial class LoadingWindow
{
    /// <summary>
    /// 获得窗口对象
    /// </summary>
    public static LoadingWindow? Current;

    public LoadingWindow()
    {
        #region 关闭可能存在的单例窗口
        if (Current != null)
            Current.Close();
        #endregion

        InitializeComponent();

        Current = this;
    }

    public new void Hide()
    {
        // Hide before clearing Owner, so the window is no longer visible when it is detached from
        // its owner window.
        base.Hide();
        Owner = null;
    }

    public new void Close()
    {
        // Clear Current first, so a later constructor does not close this window again.
        Current = null;
        base.Close();
    }

    public void Show(Window owner)
    {
        Owner = owner;
        base.Show();
    }
}
