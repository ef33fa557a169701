using PlayerSDKLib.Player;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace PlayerDemo
{
    /// <summary>
    /// dotnet run --project examples/PlayerDemo -- &lt;brand&gt; &lt;ip&gt; &lt;port&gt; &lt;user&gt; &lt;password&gt;
    /// Logs in to a recorder of that brand, plays channel 0 for a moment, searches today's
    /// recordings, plays and downloads the first, logs out, and prints each step's result.
    /// </summary>
    class Program
    {
        static RealPlayerBase player;

        static int Main(string[] args)
        {
            PlayerBrand brand;
            int port;
            if (args.Length != 5 || !Enum.TryParse(args[0], true, out brand) || !int.TryParse(args[2], out port))
            {
                Console.WriteLine("usage: PlayerDemo <brand> <ip> <port> <user> <password>");
                Console.WriteLine("brands: " + string.Join(", ", Enum.GetNames(typeof(PlayerBrand)).Where(n => n != "None")));
                return 2;
            }

            player = PlayerFactory.CreatePlayer(brand);
            if (player == null)
            {
                Console.WriteLine("CreatePlayer(" + brand + "): no player");
                return 1;
            }
            Console.WriteLine("CreatePlayer(" + brand + "): " + player.GetType().Name);
            if (!Step("Login " + args[1] + ":" + port, () => player.Login(args[1], port, args[3], args[4])))
            {
                return 1;
            }

            // KedaCom names a channel "deviceId|channel"; the others take the channel number.
            object channel0 = brand == PlayerBrand.KedaCom ? "0|0" : "0";
            if (Step("Play channel 0", () => player.Play(channel0, IntPtr.Zero, true)))
            {
                Thread.Sleep(1000);
                Step("Stop", () => player.Stop());
                if (brand == PlayerBrand.DaHuaDss)
                {
                    // DaHuaDSSPlayer.Stop also logs out.
                    Step("Login again", () => player.Login(args[1], port, args[3], args[4]));
                }
            }

            ICollection<string> records = null;
            if (Step("QueryFile today", () => (records = player.QueryFile(channel0, DateTime.Today, DateTime.Now)) != null && records.Count > 0))
            {
                string first = records.First();
                Console.WriteLine("  " + records.Count + " recordings, the first: " + first);
                if (Step("PlayBackByRecordFile", () => player.PlayBackByRecordFile(first, IntPtr.Zero)))
                {
                    Thread.Sleep(1000);
                    Step("StopPlayBack", () => player.StopPlayBack());
                }
                string file = Path.Combine(Path.GetTempPath(), "PlayerDemo_" + brand + ".rec");
                if (Step("DownloadByRecordFile to " + file, () => player.DownloadByRecordFile(first, file)))
                {
                    Thread.Sleep(1500);
                    Step("StopDownload", () => player.StopDownload());
                    Console.WriteLine("  downloaded " + (File.Exists(file) ? new FileInfo(file).Length : 0) + " bytes");
                }
            }

            Step("Logout", () => { player.Logout(); return true; });
            return 0;
        }

        /// <summary>
        /// Runs a step and prints its result: ok, the vendor's error code when it failed, or the
        /// exception it threw.
        /// </summary>
        static bool Step(string what, Func<bool> step)
        {
            try
            {
                bool ok = step();
                Console.WriteLine(what + ": " + (ok ? "ok" : "failed, error " + player.GetLastError()));
                return ok;
            }
            catch (Exception ex)
            {
                Console.WriteLine(what + ": " + ex.GetType().Name + ": " + ex.Message);
                return false;
            }
        }
    }
}
