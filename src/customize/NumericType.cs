namespace ValriRa.customize
{
    /// <summary>
    /// What a text box accepts: anything, a decimal number, or a whole number.
    /// </summary>
    public enum NumericType
    {
        None, Numeric, NatureNumber
    }
}
