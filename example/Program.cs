// The start: with no LANSATO_API_URL set it starts the stand-in servers in-process and points the app at them,
// then boots the app from the "Loader" scene to the "Loading" scene in real time.
using System;
using UnityEngine;

namespace LansaTo.Example
{
    public static class Program
    {
        public static int Main()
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
            Shell.RegisterScenes();
            var result = Boot.Run(60 * 50);
            Console.WriteLine(result == 0 ? "#EXAMPLE# \"Loading\" is the active scene" : result == 1 ? "#EXAMPLE# Stopped on an error panel" : "#EXAMPLE# Frame limit reached");
            return result;
        }
    }
}
