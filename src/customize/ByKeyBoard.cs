namespace ValriRa.customize
{
    /// <summary>
    /// The keys of the on-screen keypad.
    /// </summary>
    public enum ByKeyBoard
    {
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9, Point, C, Backspace, Ok
    }
}
