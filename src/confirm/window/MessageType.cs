namespace ValriRa.confirm.window
{
    /// <summary>
    /// 提示框类型: picks the mark MessageWindow shows beside its message.
    /// </summary>
    public enum MessageType
    {
        Info,
        Success,
        Error,
        Choice
    }
}
