/// <summary>
/// A pool that ObjPoolGCHolder can empty.
/// </summary>
public interface IPoolGCInterface
{
    void gc();
}
