namespace CyroTra.DocLayouts
{
    /// <summary>
    /// The values of TemplatePageNumber.Position, as PellaRia WordPageNumberSetter reads them.
    /// FastLayoutPageV2 fills its position list from these constants.
    /// </summary>
    public static class PageNumberPosition
    {
        public const string TopLeft = "top-left";
        public const string TopCenter = "top-center";
        public const string TopRight = "top-right";
        public const string BottomLeft = "bottom-left";
        public const string BottomCenter = "bottom-center";
        public const string BottomRight = "bottom-right";
    }
}
