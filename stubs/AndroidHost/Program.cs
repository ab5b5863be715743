// Stand-in for the phone (no Android here): starts the app like Android's launcher and runs the terminal screen.
using System;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args) => Launcher.Run(Console.In, Console.Out);
    }
}
