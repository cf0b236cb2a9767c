namespace ValraRel
{
    /// <summary>
    /// The buttons HyperlinkMessageBox.Show offers.
    /// </summary>
    public enum HyperlinkMessageBoxButton
    {
        OK
    }
}
