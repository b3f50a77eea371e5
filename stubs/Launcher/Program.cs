// Stand-in for the phone's user: the launcher's command line and standard input drive the text screen.
using System;
using System.IO;
using System.Threading;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Evrelor.Launcher
{
    public static class Program
    {
        const string Usage = "usage: Evrelor.Launcher [--data DIR] [--server ROOT] [--offline] [--location lat,lon] [--android VERSION] [--home]";

        public static int Main(string[] args)
        {
            string data = null;
            string server = null;
            var home = false;
            for (var i = 0; i < args.Length; i++)
            {
                // Value moves i onto the option's argument, so the loop then skips it: for --data
                // d --home, Value at i 0 returns d and sets i to 1, and the loop goes on at 2. An
                // option given last throws ArgumentException, which Main does not catch.
                string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException(args[i] + " needs a value");
                switch (args[i])
                {
                    case "--data":
                        data = Value();
                        break;
                    case "--server":
                        server = Value();
                        break;
                    // These options only set environment variables, and they are set before
                    // Phone.Start boots the app.
                    case "--offline":
                        Environment.SetEnvironmentVariable("EVRELOR_OFFLINE", "1");
                        break;
                    case "--location":
                        Environment.SetEnvironmentVariable("EVRELOR_LOCATION", Value());
                        break;
                    case "--android":
                        Environment.SetEnvironmentVariable("EVRELOR_ANDROID", Value());
                        break;
                    case "--home":
                        home = true;
                        break;
                    // Any other word, including a value given without its option, prints the usage
                    // and returns 2 before anything boots.
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            Phone.Start(data, server, home);
            Console.Write(Screen.Render());
            Console.Out.Flush();
            // If the app has already closed during boot, there is no input loop and Main returns
            // 0.
            if (Screen.IsClosed)
            {
                return 0;
            }

            // Standard input is read on its own thread; each command runs on the main queue, one at a time.
            var looper = Looper.MainLooper;
            var handler = new Handler(looper);
            var input = new Thread(() =>
            {
                string line;
                // The input thread waits on this event until its posted command has run, so only
                // one command is queued at a time and each command's output follows its own line.
                using (var done = new AutoResetEvent(false))
                {
                    while ((line = Console.In.ReadLine()) != null)
                    {
                        var command = line.Trim();
                        if (command == "quit" || command == "exit")
                        {
                            break;
                        }
                        var closed = false;
                        handler.Post(() =>
                        {
                            // closed is written on the main thread and read on the input thread
                            // once WaitOne returns after Set.
                            closed = RunCommand(command);
                            done.Set();
                        });
                        done.WaitOne();
                        if (closed)
                        {
                            break;
                        }
                    }
                }
                // Quit is posted, not called, so the main queue stops on its own thread. This
                // happens on quit, exit, a closed app or the end of standard input.
                handler.Post(looper.Quit);
            })
            { IsBackground = true, Name = "stdin" };
            input.Start();
            // Loop blocks the main thread, running the posted commands until Quit.
            Looper.Loop();
            return 0;
        }

        /// <summary>Runs one command and prints the screen; true when the app has closed.</summary>
        static bool RunCommand(string command)
        {
            Console.WriteLine("> " + command);
            if (command == "help")
            {
                Console.WriteLine(Screen.Help);
            }
            try
            {
                Screen.Execute(command);
            }
            catch (ScreenException ex)
            {
                Console.WriteLine("! " + ex.Message);
            }
            Console.Write(Screen.Render());
            Console.Out.Flush();
            return Screen.IsClosed;
        }
    }
}
