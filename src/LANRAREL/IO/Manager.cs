namespace LANRAREL.IO
{
    /// <summary>
    /// The owner of the sessions to one address: told when a session opens, closes, fails to
    /// connect, and of every protocol it receives (on the network thread).
    /// </summary>
    public abstract class Manager
    {
        public string HostName;
        public int Port;

        public virtual void OnAddSession(NetSession session)
        {
        }

        public virtual void OnDelSession(NetSession session)
        {
        }

        public virtual void OnAbortSession(NetSession session)
        {
        }

        public abstract void OnRecvProtocol(NetSession session, Protocol protocol);
    }
}
