namespace PeldaRix.Services
{
    /// <summary>
    /// Text alignment values defined alongside the menu layout code.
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
