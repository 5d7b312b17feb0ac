/// <summary>
/// An object kept by DicObjPool or ObjArrayPool under its key.
/// </summary>
public interface IPoolObj<KEY>
{
    KEY key();
    void reset();
    void destory();
}
