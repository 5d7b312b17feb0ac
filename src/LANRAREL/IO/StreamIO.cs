using System.Net.Sockets;

namespace LANRAREL.IO
{
    /// <summary>
    /// A TCP connection: the end of the data or an error closes it.
    /// </summary>
    public class StreamIO : PollIO
    {
        public StreamIO(Socket sock, NetSession session) : base(sock, session)
        {
        }
    }
}
