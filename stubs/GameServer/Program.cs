// Stand-in for the game server: started with the port to listen on (127.0.0.1) and, optionally, the days
// a game lasts (GameServer PORT [DAYS]), it runs until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Listener listener = new Listener(int.Parse(args[0]));
            if (args.Length > 1) Lobby.Days = int.Parse(args[1]);
            listener.Start();
            Console.WriteLine("Game server stand-in listening on 127.0.0.1:{0}", listener.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
