namespace CyroTra
{
    /// <summary>
    /// Kind of dialog click operation: Public or Private, with no explicit values.
    /// </summary>
    public enum DlgClickOperationType
    {
        Public,
        Private,
    }
}
