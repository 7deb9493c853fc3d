// What the tests share: a fresh game booted through the player's own builders, typed commands,
// frames, and a look at what the scripts produced.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    // One data folder a run: ShipSerializer reads the save path once per process.
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "ship-tests-" + Guid.NewGuid().ToString("N"));

    // Resets the engine and starts the game at scene 0, then runs frames until the main scene is up.
    public static void Boot()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = DataPath;
        Game.Setup();
        EngineHost.LoadScene(0);
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (SceneManager.GetActiveScene().name != "SampleScene" && clock.Elapsed.TotalSeconds < 20)
        {
            EngineHost.Frame();
            System.Threading.Thread.Sleep(1);
        }
        Run("frames 2");
    }

    // Boots, then hosts a game under that name.
    public static void Host(string name = "Pilot")
    {
        Boot();
        Run("type UsernameField " + name, "gui Create", "frames 3");
    }

    public static string Run(params string[] lines)
    {
        var output = new StringWriter();
        foreach (string line in lines)
        {
            Commands.Execute(line, output);
        }
        return output.ToString();
    }

    public static string Screen() => Run("screen");

    public static string Log => string.Join("\n", EngineHost.LogLines);

    public static T Find<T>(string name) where T : Component => EngineHost.Find(name).GetComponent<T>();

    // Enters creation mode and adds the part with that ID from the shop's information panel.
    public static ShipComponentBase AddPart(int id)
    {
        if (!NetworkShip.Me.InCreationMode)
        {
            Run("press B");
        }
        ShipComponent data = ShipLoader.Instance.GetComponentPartWithID(id).GetComponent<ShipComponentBase>().ShipComponentData;
        ShipCreator.Instance.SelectComponentInfo(data);
        Run("ui AddComponentButton", "frames 2");
        return NetworkShip.Me.GetComponentsInChildren<ShipComponentBase>().Last();
    }
}
