namespace CyroTra.DocLayouts
{
    /// <summary>
    /// Page number positions a layout template stores (PageNumber.Position); the template editor
    /// shows the same three values.
    /// </summary>
    public static class PageNumberPosition
    {
        public const string BottomLeft = "bottom-left";
        public const string BottomCenter = "bottom-center";
        public const string BottomRight = "bottom-right";
    }
}
