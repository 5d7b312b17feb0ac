// Console start of the game server stand-in: GameServer <tcpPort> <udpPort> <user> <password> [exeVer]
using System;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server = new Server();
            if (args.Length > 4)
            {
                server.ExeVer = args[4];
            }
            server.Start(int.Parse(args[0]), int.Parse(args[1]), args[2], args[3]);
            Console.WriteLine("GameServer: listening on loopback {0} (tcp) and {1} (udp); commands: kick <reason>, maintain <text>, reload, quit", args[0], args[1]);
            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                string[] cmd = line.Split(' ', 2);
                if (cmd[0] == "kick")
                {
                    if (cmd.Length > 1 && int.TryParse(cmd[1], out int reason))
                    {
                        server.Kick(reason);
                    }
                    else
                    {
                        Console.WriteLine("GameServer: kick takes a number: kick <reason>");
                    }
                }
                else if (cmd[0] == "maintain")
                {
                    server.Maintain(cmd.Length > 1 ? cmd[1] : string.Empty);
                }
                else if (cmd[0] == "reload")
                {
                    server.Reload();
                }
            }
            server.Stop();
        }
    }
}
