namespace LanleVia.Click2CAD.DataTypes.Enums
{
    /// <summary>
    /// The clipboard formats watched for; each name is the clipboard's own format name.
    /// </summary>
    public enum ClipboardFormat
    {
        UnicodeText,
        Text
    }
}
