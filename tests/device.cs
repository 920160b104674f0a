using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// each test has its own replacement server on a free loopback port; its devices run one at a time through the start's scene
public class device : IDisposable
{
    protected cms server;
    protected scene phone;
    /// <summary>
    /// each test gets its own folder for its devices' saved settings
    /// </summary>
    string dir = Directory.CreateTempSubdirectory().FullName;

    public device()
    {
        // port 0 lets the system choose a free loopback port, which is freed again for cms to take
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        server = new cms(port);
        scene.pointat(port);
        // every test starts online, whatever the last one left
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    // starts the app on the named device, with that device's saved settings
    protected string start(string name)
    {
        // one settings file per device name, so "patient" and "friend" keep their own state across
        // restarts
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(dir, name + ".json"));
        phone = new scene();
        return phone.screen();
    }

    protected string run(params string[] commands)
    {
        string screen = null;
        foreach (string command in commands)
        {
            screen = phone.run(command);
        }
        return screen;
    }

    // the patient 11111 sends a friend code, and the friend's device, left running, accepts it
    protected string pair()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn", "tap taphere", "tap sendcode");
        string code = server.patients["11111"].buddy;
        start("friend");
        run("type " + code, "tap startbutton", "tap acceptbutn2");
        return code;
    }

    protected string[] sent(string text)
    {
        // the receiving device of each notification whose English text starts with text
        return server.notifications.Where(n => n["contents"]["en"].ToString().StartsWith(text)).Select(n => n["include_player_ids"][0].ToString()).ToArray();
    }

    public void Dispose()
    {
        server.stop();
        Directory.Delete(dir, true);
    }
}
