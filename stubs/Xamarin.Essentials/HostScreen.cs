// Stand-in for Xamarin.Essentials (the served package throws on this platform): the hook by which Launcher, Share and
// FilePicker reach the terminal screen (team contract). The screen replaces both delegates.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class HostScreen
    {
        /// <summary>Tells the user what the platform did (opened, shared, toast text).</summary>
        public static Action<string> Show = text => Console.WriteLine(text);

        /// <summary>Asks the user for a line; null or empty means cancelled.</summary>
        public static Func<string, Task<string>> Ask = prompt =>
        {
            Console.WriteLine(prompt);
            return Task.FromResult(Console.In.ReadLine());
        };
    }
}
