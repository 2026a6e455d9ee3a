namespace MediaAssistant.Printers.SDK
{
    /// <summary>
    /// Tells the native open call how to read its argument; only lookup by printer name exists.
    /// </summary>
    public enum EP_OpenType
    {
        /// <summary> プリンタ名
        /// </summary>
        PrinterName = 1
    }
}
