// Stand-in for the phone itself: starts the app as Android would and prints the page it shows.
using System;

namespace BLM21.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var app = HostApp.Start();
            var page = HostApp.CurrentPage(app);
            Console.WriteLine("Page: " + (page == null ? "(none)" : page.GetType().Name));
            Console.WriteLine("Title: " + page?.Title);
            return 0;
        }
    }
}
