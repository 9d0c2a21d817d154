// The host's entry point: boots the game and reads typed commands from standard input until quit or end of input.
using System;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (Array.IndexOf(args, "--dmm") >= 0) GameHost.Dmm = true;
            var host = new GameHost();
            host.Boot();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!host.Execute(line, Console.Out)) break;
            }
        }
    }
}
