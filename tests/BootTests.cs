using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Player;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    static string Code => Play.Find<TMP_Text>("JoinCodeText").text;

    // Job 1: the loading text walks the "Loading" keys; sign-in, friends, then scene 1.
    [Fact]
    public void BootSignsInThenOpensMainScene()
    {
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Play.DataPath;
        Game.Setup();
        EngineHost.LoadScene(0);
        var texts = new List<string>();
        var clock = Stopwatch.StartNew();
        while (SceneManager.GetActiveScene().name != "SampleScene" && clock.Elapsed.TotalSeconds < 20)
        {
            EngineHost.Frame();
            string text = EngineHost.Find("LoadingText")?.GetComponent<TMP_Text>().text;
            if (text != null && texts.LastOrDefault() != text)
            {
                texts.Add(text);
            }
        }
        Assert.Equal(new[] { "Chargement des traductions...", "Connexion aux services...", "Identification...", "Chargement des amis..." }, texts);
        Assert.Contains("Unity identification result with a success.", Play.Log);
        Assert.Contains("Unity authentification result with a success.", Play.Log);
        Assert.Contains("Friends result with a success.", Play.Log);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
    }

    // Job 2: the main menu's labels show the "Main Menu" table's French texts.
    [Fact]
    public void MenuLabelsAreFrench()
    {
        Play.Boot();
        string screen = Play.Screen();
        Assert.Contains("TitleText: Hangar", screen);
        Assert.Contains("CodeLabel: Code de la partie", screen);
        Assert.Contains("CreateButtonLabel: Créer une partie", screen);
        Assert.Contains("JoinButtonLabel: Rejoindre", screen);
    }

    // Job 3: the username is kept in PlayerPrefs and restored at the next start.
    [Fact]
    public void UsernameRestoredAtNextStart()
    {
        string name = "Nova" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Play.Boot();
        Play.Run("type UsernameField " + name);
        Play.Boot();
        Assert.Equal(name, Play.Find<TMP_InputField>("UsernameField").text);
    }

    // Job 4: hosting shows a join code, starts the host, spawns the named ship, swaps the menus.
    [Fact]
    public void HostShowsCodeAndSpawnsShip()
    {
        Play.Host("Ace");
        string screen = Play.Screen();
        Assert.Matches("^[A-Z2-9]{6}$", Code);
        Assert.Contains("Mode: Host", screen);
        Assert.Contains("UsernameText: Ace (Server)", screen);
        Assert.True(EngineHost.Find("HUD").activeSelf);
        Assert.False(EngineHost.GameObjects.First(g => g.name == "MainMenu").activeSelf);
    }

    // Job 5: a fresh game joins with the code another one hosted under; a ship spawns for client 1.
    [Fact]
    public void JoinWithHostedCode()
    {
        Play.Host();
        string code = Code;
        Play.Boot();
        Play.Run("type UsernameField Bob", "type CodeField " + code, "gui Join", "frames 3");
        Assert.Contains("Mode: Client", Play.Screen());
        Assert.Equal(1UL, NetworkShip.Me.OwnerClientId);
        Assert.Equal(code, Code);
    }

    // Job 5: too short and too long names are refused with their reasons; an unknown code fails.
    [Fact]
    public void JoinRefusals()
    {
        Play.Host();
        string code = Code;
        Play.Boot();
        Play.Run("type CodeField " + code, "type UsernameField ab", "gui Join", "frames 2");
        Assert.Contains("Approval Declined Reason: username_too_short", Play.Log);
        Play.Run("type UsernameField " + new string('x', 65), "gui Join", "frames 2");
        Assert.Contains("Approval Declined Reason: username_too_long", Play.Log);
        Assert.False(NetworkManager.Singleton.IsClient);
        Play.Run("type UsernameField Bob", "type CodeField BAD000", "gui Join", "frames 2");
        Assert.Contains("RelayServiceException", Play.Log);
        Assert.False(NetworkManager.Singleton.IsClient);
    }

    // Job 6: the copy button puts the join code on the clipboard.
    [Fact]
    public void CopyCodeToClipboard()
    {
        Play.Host();
        Play.Run("ui CopyCodeButton");
        Assert.Equal(Code, Play.Run("clipboard").Trim());
    }

    // Job 7: `-start` starts the dedicated server and logs its port and addresses.
    [Fact]
    public async Task DedicatedServerStarts()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        var info = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "Player.exe") + "\" -start")
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = dir,
        };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        info.EnvironmentVariables["XDG_CONFIG_HOME"] = Play.DataPath;
        using Process player = Process.Start(info);
        var output = player.StandardOutput.ReadToEndAsync();
        player.StandardInput.Write("frames 120\nquit\n");
        player.StandardInput.Close();
        if (!player.WaitForExit(60000))
        {
            player.Kill();
        }
        string text = await output;
        Assert.Contains("STARTING SERVER", text);
        Assert.Contains("Port : 7777", text);
        Assert.Contains("IPv4 : 127.0.0.1", text);
    }
}
