/*
 * Play-through checks of the interface and engine-side helpers, run through Play's typed commands
 * such as enter, exit, click, select and frames. Results are read back from the screen dump, scene
 * objects, sprites and written files. Tests that need the game boot or host a fresh one first. The
 * audio stream and form tests build their objects directly without the engine. Timing asserts
 * count frames, so their ranges depend on how many frames each command runs.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    /// <summary>
    /// This test consumer counts how often the manager calls it, and HandleInput returns true after
    /// counting.
    /// </summary>
    sealed class Consumer : IInputConsumer
    {
        public InputPriority Priority { get; set; }
        public int Calls;
        public bool HandleInput() => ++Calls > 0;
    }

    [Fact] // 21: the tooltip shows a shop item's or a 3D part's name while hovered; exit, click or focus loss close it
    public void TooltipShowsHoveredName()
    {
        Play.Host();
        Play.Run("press B", "call ShipCreator OpenPanel 1");
        // The item's name is read before hovering, so the tooltip is checked against the part the
        // item represents.
        string name = Play.Find<ItemShop>("ItemShop(Clone)").ComponentReference.ComponentName;
        Play.Run("enter ItemShop(Clone)");
        Assert.Contains("TooltipText: " + name, Play.Screen());
        Play.Run("exit ItemShop(Clone)");
        Assert.DoesNotContain("TooltipText", Play.Screen());
        // A click closes the tooltip even though the pointer stays over the item.
        Play.Run("enter ItemShop(Clone)", "click");
        Assert.DoesNotContain("TooltipText", Play.Screen());
        // Losing focus closes it, and regaining focus alone does not reopen it.
        Play.Run("enter ItemShop(Clone)", "focus off", "focus on");
        Assert.DoesNotContain("TooltipText", Play.Screen());

        ShipComponentBase part = Play.AddPart(3);
        // The test expects the added part under the pointer at 960,540 and nothing under 0,0; two
        // frames let the hover update.
        Play.Run("mouse 960 540", "frames 2");
        Assert.Contains("TooltipText: " + part.ComponentName, Play.Screen());
        Play.Run("mouse 0 0", "frames 2");
        Assert.DoesNotContain("TooltipText", Play.Screen());
    }

    [Fact] // 22: tab sprites and pages, the respawn hint, and the menu buttons' selection scale
    public void TabsNavAndMenuScale()
    {
        Play.Boot();
        Transform create = EngineHost.Find("CreateButton").transform;
        Play.Run("select CreateButton", "frames 4");
        // Four frames after selection the button is partway through its growth, between 1 and
        // 1.05. Ten more frames reach 1.05, and fourteen frames after deselecting bring it back to
        // one.
        Assert.InRange(create.localScale.x, 1.001f, 1.049f);
        Play.Run("frames 10");
        Assert.Equal(1.05f, create.localScale.x, 4);
        Play.Run("deselect CreateButton", "frames 14");
        Assert.Equal(Vector3.one, create.localScale);

        Play.Run("type UsernameField Pilot", "gui Create", "frames 3");
        Image ships = Play.Find<Image>("ShipsTab"), help = Play.Find<Image>("HelpTab");
        Play.Run("enter ShipsTab");
        Assert.Same(Assets.TabHover, ships.sprite);
        Play.Run("exit ShipsTab");
        Assert.Same(Assets.TabIdle, ships.sprite);
        // Clicking HelpTab makes it active, and exiting keeps the active sprite instead of idle.
        // The Ships page is then gone and the Help page exists.
        Play.Run("ui HelpTab", "exit HelpTab");
        Assert.Same(Assets.TabActive, help.sprite);
        Assert.Same(Assets.TabIdle, ships.sprite);
        Assert.Null(EngineHost.Find("ShipsPage"));
        Assert.NotNull(EngineHost.Find("HelpPage"));

        Play.Run("enter RespawnButton");
        Assert.Contains("RespawnHint:", Play.Screen());
        Play.Run("exit RespawnButton");
        Assert.DoesNotContain("RespawnHint:", Play.Screen());
    }

    [Fact] // 23: only the consumers of the highest priority get the input
    public void InputGoesToHighestPriority()
    {
        Play.Boot();
        var high = new Consumer { Priority = InputPriority.High };
        var high2 = new Consumer { Priority = InputPriority.High };
        var low = new Consumer { Priority = InputPriority.Low };
        InputManager.Instance.RegisterConsumer(low);
        InputManager.Instance.RegisterConsumer(high);
        InputManager.Instance.RegisterConsumer(high2);
        // high is registered twice, yet the assert expects one call per frame, so a duplicate must
        // not double delivery.
        InputManager.Instance.RegisterConsumer(high);
        Play.Run("frames 1");
        // low gets nothing while any High consumer is registered; once both are removed, it gets
        // the next frame's input.
        Assert.Equal((1, 1, 0), (high.Calls, high2.Calls, low.Calls));
        InputManager.Instance.UnregisterConsumer(high);
        InputManager.Instance.UnregisterConsumer(high2);
        Play.Run("frames 1");
        Assert.Equal((1, 1, 1), (high.Calls, high2.Calls, low.Calls));
        InputManager.Instance.UnregisterConsumer(low);
    }

    [Fact] // 24: the photo shoot writes one PNG a part, named after it
    public void PhotoShootWritesPngPerPart()
    {
        // The engine is booted by hand instead of with Play.Boot, so the PhotoShoot scene loads
        // directly rather than waiting for the main scene.
        EngineHost.Reset();
        EngineHost.PersistentDataPath = Play.DataPath;
        Game.Setup();
        EngineHost.LoadScene("PhotoShoot");
        Play.Run("frames 5");
        string folder = Path.Combine(Play.DataPath, "PhotoShoot");
        // Expected names come from every guild's parts. Both sides are sorted, so order doesn't
        // matter, but an extra or missing file fails.
        var names = Assets.Database.databaseGuilds.SelectMany(g => g.guildComponents)
            .Select(p => p.GetComponent<ShipComponentBase>().ComponentName + ".png").OrderBy(n => n);
        Assert.Equal(names, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        foreach (string file in Directory.GetFiles(folder))
        {
            // Each file's first eight bytes must equal this fixed array, so an empty or truncated
            // file fails.
            Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, File.ReadAllBytes(file).Take(8));
        }
    }

    [Fact] // 25: the axes follow the ship's local axes; the beacon turns only on the owner's ship
    public void AxesFollowShipAndBeaconTurnsForOwner()
    {
        Play.Host();
        Transform ship = NetworkShip.Me.transform;
        ship.rotation = Quaternion.Euler(0f, 90f, 0f);
        Play.Run("frames 1");
        Vector3 o = ship.position;
        // With a 90° yaw, local x maps to world -z, y stays up and z maps to world +x. Each axis
        // is a vertex pair from the ship's position, 5 units long.
        Vector3[] expected = { o, o + new Vector3(0f, 0f, -5f), o, o + new Vector3(0f, 5f, 0f), o, o + new Vector3(5f, 0f, 0f) };
        Assert.All(expected.Zip(EngineHost.GLVertices, (e, v) => (e - v).magnitude), d => Assert.True(d < 1e-3f));

        // still comes from a fresh prefab instance that no player owns, so its child keeps its
        // angle.
        Transform beacon = ship.GetChild(2);
        Transform still = UnityEngine.Object.Instantiate(Assets.ShipPrefab).transform.GetChild(2);
        float before = beacon.localEulerAngles.y;
        Play.Run("frames 6");
        // Adding 360 before the modulo handles wrap-around: from 355 to 4 gives (4 - 355 + 360) %
        // 360 = 9.
        Assert.Equal(9f, (beacon.localEulerAngles.y - before + 360f) % 360f, 2);
        Assert.Equal(0f, still.localEulerAngles.y);
    }

    [Fact] // 26: AddColliders gives every child renderer without a collider a mesh collider
    public void AddCollidersFillsBareRenderers()
    {
        Play.Boot();
        GameObject part = UnityEngine.Object.Instantiate(ShipLoader.Instance.GetComponentPartWithID(5));
        part.AddComponent<AddColliders>().SearchAndAddColliders(true);
        Assert.Null(part.GetComponent<MeshCollider>());
        // The first renderer in the list is skipped, and with true the added colliders must be
        // convex; four colliders are expected in all.
        Assert.All(part.GetComponentsInChildren<MeshRenderer>().Skip(1), r => Assert.True(r.GetComponent<MeshCollider>().convex));
        Assert.Equal(4, part.GetComponentsInChildren<Collider>().Length);
    }

    [Fact] // 27: the audio stream reads on from the set position
    public void AudioStreamReadsFromPosition()
    {
        var stream = new LeanAudioStream(new[] { 0f, 1f, 2f, 3f, 4f, 5f });
        var data = new float[2];
        // Reading two samples from index 3 returns 3 and 4 and advances position to 5.
        stream.OnAudioSetPosition(3);
        stream.OnAudioRead(data);
        Assert.Equal(new[] { 3f, 4f }, data);
        Assert.Equal(5, stream.position);
    }

    [Fact] // 28: a form shown with a wrapped handle as owner gets that owner
    public void WrappedHandleOwnsForm()
    {
        using var owner = new Form();
        using var child = new Form();
        owner.Show();
        // The wrapper passes only the native handle, yet Owner must resolve to the same Form
        // object.
        child.Show(new SFB.WindowWrapper(owner.Handle));
        Assert.Same(owner, child.Owner);
    }
}
