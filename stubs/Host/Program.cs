// Entry point of the start: reads commands from a file (or standard input), one per line.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 && args[0] != "-" ? new StreamReader(args[0]) : Console.In;
            var host = new GameHost(args.Length > 1 ? args[1] : null);
            string line;
            while ((line = input.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!host.Execute(line)) break;
            }
            return 0;
        }
    }
}
