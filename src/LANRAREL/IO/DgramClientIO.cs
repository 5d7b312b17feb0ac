using System.Net.Sockets;

namespace LANRAREL.IO
{
    /// <summary>
    /// A UDP socket tied to the session's peer address; a lost or refused datagram is not an error.
    /// </summary>
    public class DgramClientIO : PollIO
    {
        public DgramClientIO(Socket sock, NetSession session) : base(sock, session)
        {
            sock.Connect(session.getPeerAddress());
        }

        protected override void OnError()
        {
        }
    }
}
