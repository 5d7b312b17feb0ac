/// <summary>
/// Lazily created singleton that hands out AnimFXDisplayer objects. It takes one from the shared
/// pool or builds a new one, then stamps it with a fresh id and the requesting AnimFXRunningMgr.
/// Displayers go back to this same t_pool when AnimFXDisplayer ends them.
/// </summary>
public class AnimFXDisplayMgr
{
    private static AnimFXDisplayMgr instance;
    public static bool DebugMode = false;
    public StackObjPool t_pool = new StackObjPool(100);
    public IDAllocer_Int32 m_id_allocer = new IDAllocer_Int32(1);

    private AnimFXDisplayMgr() { }

    public static AnimFXDisplayMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AnimFXDisplayMgr();
            }

            return instance;
        }
    }

    public AnimFXDisplayer GetAnimDisplayer(AnimFXRunningMgr mgr)
    {
        AnimFXDisplayer p = t_pool.alloc() as AnimFXDisplayer;
        if (p == null)
        {
            if (DebugMode)
            {
                UnityEngine.Debug.Log(" AnimDisplayer Need Over Pool ");
            }
            p = new AnimFXDisplayer();
        }
        p.id = m_id_allocer.AllocID();
        p.mgr = mgr;

        return p;
    }

    public void Init()
    {

    }
}
