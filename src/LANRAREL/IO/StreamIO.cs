using System.Net.Sockets;

namespace LANRAREL.IO
{
    // A TCP connection: the end of the data or an error closes it.
    public class StreamIO : PollIO
    {
        public StreamIO(Socket sock, NetSession session) : base(sock, session)
        {
        }
    }
}
