// The start of the phone stand-in: starts the app with its files in the data folder
// (RALROREX_DATA, else ~/.local/share/RalroRex), shows each screen as text and reads one command
// a line from standard input: tap N, type N text, pick N index, tab N, back, offline, online, quit.
// Started with the argument "offline", the phone's network is off from the start.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Plugin.Connectivity;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataFolder = Environment.GetEnvironmentVariable("RALROREX_DATA");
            if (string.IsNullOrEmpty(dataFolder))
            {
                dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RalroRex");
            }

            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            if (Array.IndexOf(args, "offline") >= 0) CrossConnectivity.Current.IsConnected = false;
            var phone = Phone.Start(dataFolder);
            phone.Output = line => Console.WriteLine("* " + line);
            foreach (var line in phone.Log) Console.WriteLine("* " + line);
            var shown = phone.Screen;
            Console.WriteLine(shown);

            while (!commands.IsCompleted)
            {
                if (commands.TryTake(out var command, 200))
                {
                    if (command.Trim() == "quit") break;
                    Console.WriteLine("> " + command);
                    var error = phone.Do(command);
                    if (error != null) Console.WriteLine("! " + error);
                }
                else
                {
                    phone.Settle();
                    if (phone.Screen == shown) continue;
                }
                shown = phone.Screen;
                Console.WriteLine("----");
                Console.WriteLine(shown);
            }
        }
    }
}
