// Stand-in for the log server (see LogServerListener): prints one line per record received.
namespace LogServer {
    using System;
    using System.Threading;


    /// <summary>
    /// Runs LogServerListener on the address given on the command line, e.g. http://127.0.0.1:5080/.
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            using (LogServerListener server = new LogServerListener(args[0])) {
                server.BatchReceived += (role, messages) => {
                    foreach (var message in messages) {
                        Console.WriteLine($"{role} {message.GetProperty("level")} {message.GetProperty("module")}: {message.GetProperty("message")}");
                    }
                };
                Console.WriteLine("Listening on " + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
