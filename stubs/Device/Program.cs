// The start (a stand-in for a phone's launcher): serves the parade data from the service stand-in,
// launches the app on the phone stand-in and feeds it the commands read from standard input.
using System;
using ParadeServer;
using PhoneStandIn;

namespace ParadeDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerSetting.Apply(ServerSetting.Current);
            using (ParadeService.Start(new Uri(ServerSetting.Current).Port))
            using (var phone = Phone.Launch(typeof(Peltabex.Parade.Droid.MainActivity).Assembly))
            {
                Console.Write(phone.Screen());
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim().Length > 0)
                        Console.Write("> " + line.Trim() + Environment.NewLine + phone.Input(line));
                }
            }
            return 0;
        }
    }
}
