// The start: boots the game, then reads one player command a line from stdin.
using System;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var saveFolder = args.Length > 0 ? args[0] : "save";
            Game.Boot(saveFolder);
            Player.Wait(5f);
            Console.WriteLine(Player.Look());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                Console.WriteLine(Player.Execute(line));
            }
            return 0;
        }
    }
}
