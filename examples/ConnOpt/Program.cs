// Example of the ConnOptParser library: prints the connection parameters of each argument.
using System;

namespace ConnOpt
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            foreach (string arg in args)
            {
                try
                {
                    Console.WriteLine("{0} -> {1}", arg, ConnOptParser.ConnOptParser.GetConnectOption(arg));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0} -> {1} 0x{2:X8}", arg, ex.GetType().Name, ex.HResult);
                }
            }
        }
    }
}
