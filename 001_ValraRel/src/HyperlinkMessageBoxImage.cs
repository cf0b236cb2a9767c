namespace ValraRel
{
    /// <summary>
    /// The icons HyperlinkMessageBox.Show offers.
    /// </summary>
    public enum HyperlinkMessageBoxImage
    {
        Asterisk
    }
}
