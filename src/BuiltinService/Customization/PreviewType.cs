/// <summary>
/// Names the two kinds of preview: a plain Image or an Lwf.
/// </summary>
public enum PreviewType
{
    Image,
    Lwf
}
