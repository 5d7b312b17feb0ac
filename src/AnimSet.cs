/// <summary>
/// A named set: body clip plus timed gfx and sound entries.
/// </summary>
public class AnimSet
{
    public int id;
    public string name;
    public string anim;
    public GfxData[] gfx_list;
    public SfxData[] sfx_list;
}
