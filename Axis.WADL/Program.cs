using System;

namespace Axis.WADL
{
    internal class Program
    {
        static void Main(string[] args)
        {
            string fileName = "";
            // With no arguments, only the about text is printed and no file is read.
            if (args.Length <= 0)
            {
                Console.WriteLine(About.AboutWADL);
                return;
            }
            else
                fileName = ParseArgs(args);

            // A relative argument is joined to the current folder, an absolute one is kept; only the
            // first argument is used.
            fileName = System.IO.Path.Combine(Environment.CurrentDirectory, fileName);

            new FileProcessor(fileName);
        }

        private static string ParseArgs(string[] args)
        {
            return args[0];
        }
    }
}
