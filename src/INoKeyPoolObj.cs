/// <summary>
/// An object kept by StackObjPool.
/// </summary>
public interface INoKeyPoolObj
{
    void reset();
    void destory();
}
