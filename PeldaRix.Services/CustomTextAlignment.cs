namespace PeldaRix.Services
{
    /// <summary>
    /// Text alignment of the app's own entries, editors and pickers.
    /// </summary>
    public enum CustomTextAlignment
    {
        Center,
        CenterHorizontal,
        CenterVertical,
        Left,
        Right
    }
}
