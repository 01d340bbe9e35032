/// <summary>
/// Plain data holder pairing a block type name with its description text.
/// </summary>
public class GuidePic
{
    public string BlockType;
    public string Description;
}
