// The start: a console program doing the engine's part. It builds the scenes, runs frames in real
// time at 30 a second and feeds the typed commands (one a line on standard input) to the game.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var runner = new Runner(true);
            runner.Frame();
            while (!runner.Done)
            {
                if (!runner.Busy && lines.TryTake(out var line)) runner.Exec(line);
                else if (!runner.Busy && lines.IsCompleted) break;
                runner.Frame();
            }
        }
    }
}
