// The start: with no LANSATO_API_URL set it starts the stand-in servers in-process and points the app at them,
// then boots the app from the "Loader" scene to the "Loading" scene in real time; given a scene name, it goes on
// through the splash to "Main" and to that scene.
using System;
using UnityEngine;

namespace LansaTo.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LANSATO_API_URL")))
            {
                StandIn.StandInServer.Start();
                Environment.SetEnvironmentVariable("LANSATO_API_URL", StandIn.StandInServer.BaseUrl);
                Environment.SetEnvironmentVariable("LANSATO_GIFTCARD_URL", StandIn.StandInServer.BaseUrl + "v1/");
                Console.WriteLine("#EXAMPLE# Stand-in server at " + StandIn.StandInServer.BaseUrl);
            }
            Console.WriteLine("#EXAMPLE# Data folder " + Application.DataRoot);
            EngineHost.RealTime = true;
            Boot.InstallPackage();
            Boot.RegisterScenes();
            var result = Boot.Run(60 * 50);
            Console.WriteLine(result == 0 ? "#EXAMPLE# \"Loading\" is the active scene" : result == 1 ? "#EXAMPLE# Stopped on an error panel" : "#EXAMPLE# Frame limit reached");
            if (result != 0 || args.Length == 0) return result;
            result = Shell.Open(args[0], 60 * 50);
            Console.WriteLine(result == 0 ? "#EXAMPLE# \"" + args[0] + "\" is the active scene" : "#EXAMPLE# \"" + args[0] + "\" did not open cleanly");
            return result;
        }
    }
}
