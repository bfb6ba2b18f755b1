namespace ValriRa.customize
{
    /// <summary>
    /// Handler of MonthControl's MonthClick routed event.
    /// </summary>
    public delegate void MonthEventHandler(object sender, MonthEventArgs e);
}
