/*
 * Flies hosted ships with scripted input and checks motion, sound, trail, HUD text, the camera
 * rig, saving and loading, and respawn. Build is the usual entry point: it hosts, adds parts with
 * their keys and leaves creation mode, so the ship is rebuilt and free to move. Tests that need
 * extra setup before leaving creation mode call Play directly. Speed and Hud read state between
 * Play.Run steps, and local functions measure change over a fixed number of frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class FlightTests
{
    // Hosts, adds the parts with their keys, leaves creation mode; returns the rebuilt ship's parts.
    static List<ShipComponentBase> Build(params (int Id, KeyCode Key)[] parts)
    {
        Play.Host();
        foreach (var (id, key) in parts)
        {
            Play.AddPart(id).SetAssignedKey(key);
        }
        Play.Run("press B", "frames 3");
        return NetworkShip.Me.ShipComponentList;
    }

    static float Speed => NetworkShip.Me.GetVelocity().magnitude;

    static string Hud => Play.Find<TMP_Text>("CoordinatesText").text;

    [Fact]
    public void ReactorAirbrakeQuantumAndFocusLoss()
    {
        // Job 14: thrust along +X, the airbrake, quantum on, focus loss releasing every part.
        Play.Host();
        Play.AddPart(1);
        Play.AddPart(2);
        // This gives part 2 the R key through the key-binding UI instead of SetAssignedKey; the
        // check below confirms it, as the second part in the list.
        Play.Run("ui TransformTab", "ui SetKeyButton", "press R", "ui ValidateKeyButton");
        Play.AddPart(3).SetAssignedKey(KeyCode.T);
        Play.AddPart(4).SetAssignedKey(KeyCode.Q);
        Play.Run("press B", "frames 3");
        NetworkShip ship = NetworkShip.Me;
        Assert.Equal(KeyCode.R, ship.ShipComponentList[1].AssignedKey);
        Play.Run("call NetworkShip AskInput 9 true", "hold R", "frames 30", "release R", "frames 2");
        Vector3 at = ship.transform.position;
        // Thrust moves the ship along +X only: y stays at the spawn height of 20 and z stays at 0.
        Assert.True(at.x > 1f);
        Assert.Equal(20f, at.y, 3);
        Assert.Equal(0f, at.z, 3);
        Assert.DoesNotContain("[Error]", Play.Log);
        // Returns how much speed is lost while the given commands run; a positive result means the
        // ship slowed.
        float Drop(params string[] lines)
        {
            float before = Speed;
            Play.Run(lines);
            return before - Speed;
        }
        float coasting = Drop("frames 10");
        float braking = Drop("hold T", "frames 10", "release T");
        // With the airbrake held, the ship must lose more than ten times the speed it loses while
        // coasting for the same ten frames.
        Assert.True(coasting >= 0f && braking > 10f * coasting);
        Play.Run("hold Q", "hold R", "frames 2");
        Assert.True(ship.IsQuantumActivated);
        Assert.EndsWith("Quantum : Activé", Hud);
        // Losing focus releases every part and turns quantum off, yet the ship keeps slowing
        // afterwards.
        Play.Run("focus off");
        Assert.All(ship.ShipComponentList, part => Assert.False(part.IsAssignedKeyPressed));
        Assert.False(ship.IsQuantumActivated);
        Assert.True(Drop("frames 10") > 0f);
        // Restores focus and releases the held keys.
        Play.Run("focus on", "release Q", "release R");
    }

    [Fact]
    public void OffCentreReactorTurnsAndFrictionStopsTheTurn()
    {
        // Job 14 rule: a reactor off the centre of mass turns the ship; once released, friction slows the turn.
        Play.Host();
        Play.AddPart(1);
        ShipComponentBase reactor = Play.AddPart(2);
        reactor.SetPosRot(10f, 0f, 10f, 0f, 0f);
        reactor.SetAssignedKey(KeyCode.R);
        Play.Run("press B", "frames 3", "hold R", "frames 20", "release R", "frames 2");
        float turn = NetworkShip.Me.GetAngularVelocity().magnitude;
        Play.Run("frames 60");
        Assert.True(turn > 0.1f);
        // After 60 frames with no thrust, the spin must have dropped to at most 95% of its value
        // at release.
        Assert.InRange(NetworkShip.Me.GetAngularVelocity().magnitude, 0f, 0.95f * turn);
    }

    [Fact]
    public void ReactorSoundTrailJellyFishAndImpact()
    {
        // Job 15: reactor volume and trail, jelly-fish rings faster in quantum, impact on the Wall.
        List<ShipComponentBase> parts = Build((2, KeyCode.R), (5, KeyCode.None), (4, KeyCode.Q));
        AudioSource sound = parts[0].ShipAudioSource;
        GameObject trail = parts[0].transform.GetChild(0).gameObject;
        Transform ring = parts[1].transform.GetChild(0);
        Assert.False(trail.activeSelf);
        Assert.Equal(0.1f, sound.volume, 3);
        Play.Run("hold R");
        float first = sound.volume;
        Play.Run("frames 30");
        Assert.True(trail.activeSelf);
        Assert.True(trail.GetComponent<ParticleSystem>().isPlaying);
        // Volume rises over time instead of jumping: one frame after R is pressed it is between
        // 0.11 and 0.2, and after 30 frames it is between 0.5 and 0.6.
        Assert.InRange(first, 0.11f, 0.2f);
        Assert.InRange(sound.volume, 0.5f, 0.6f);
        float held = sound.volume;
        Play.Run("release R");
        Assert.False(trail.activeSelf);
        Assert.True(sound.volume < held);
        float Turn()
        {
            float before = ring.localEulerAngles.y;
            Play.Run("frames 1");
            // Adding 360 before the modulo handles wraparound: from 359 to 1 degree gives (1 - 359
            // + 360) % 360 = 2.
            return (ring.localEulerAngles.y - before + 360f) % 360f;
        }
        Play.Run("frames 120");
        float calm = Turn();
        Play.Run("hold Q", "frames 120");
        float quantum = Turn();
        Play.Run("release Q", "frames 60");
        Assert.InRange(calm, 1f, 2f);
        Assert.True(quantum > 3f * calm);
        // Past x = 32 the ship has reached the Wall, and the reactor's impact is logged as a
        // warning.
        Assert.True(NetworkShip.Me.transform.position.x > 32f);
        Assert.Contains("[Warning] Component [Réacteur ionique] impact with [Wall].", Play.Log);
    }

    [Fact]
    public void NoImpactFromAuthorOffSolidLayer()
    {
        // Job 15 rule: a wall whose author is not on "Solid Impact" reaches no OnImpact.
        Build((2, KeyCode.R));
        // Layer 0 takes the wall off the solid-impact layer, so flying through the same distance
        // logs no impact.
        EngineHost.Find("Wall").layer = 0;
        Play.Run("hold R", "frames 60", "release R");
        Assert.True(NetworkShip.Me.transform.position.x > 32f);
        Assert.DoesNotContain("impact with", Play.Log);
    }

    [Fact]
    public void CoordinatesLine()
    {
        // Job 16: the HUD line before a ship, before parts, and in flight.
        Play.Boot();
        Assert.Equal("En attente du joueur.", Hud);
        Play.Host();
        Assert.Equal("En attente de la création d'un vaisseau.", Hud);
        Play.AddPart(2).SetAssignedKey(KeyCode.R);
        Play.AddPart(3);
        Play.Run("press B", "frames 3", "hold R", "frames 30", "release R");
        Vector3 at = NetworkShip.Me.transform.position;
        // The position is rounded and the line counts parts by kind. Only the start is fixed,
        // because the speed figure varies.
        Assert.StartsWith($"x: {Mathf.Round(at.x)}, y: 20, z: 0 | Nbr de composants : 2 (Réacteurs : 1, Aérofreins : 1) | Vitesse : ", Hud);
        Assert.Contains($" ({Mathf.Round(Speed)} rapide/s) | ", Hud);
        Assert.True(Mathf.Round(Speed) > 0f);
        Assert.EndsWith("Quantum : Desactivé", Hud);
    }

    [Fact]
    public void CameraFollowsOrbitsZoomsAndLabelsFaceIt()
    {
        // Job 17: rig follows, orbits, zooms within bounds, widens at speed, resets; labels face it.
        Build((2, KeyCode.R));
        MouseControlledRotation rig = MouseControlledRotation.Instance;
        Camera camera = Camera.main;
        // A fixed offset lets the follow check compare the rig's position with the ship's position
        // plus this offset.
        rig.offsetPosition = new Vector3(0f, 2f, -1f);
        Play.Run("hold R", "frames 80");
        Assert.True(camera.fieldOfView > 61f);
        Assert.True((NetworkShip.Me.transform.position + rig.offsetPosition - rig.transform.position).magnitude < 1e-3f);
        Play.Run("release R", "drag 50 0");
        // Dragging 50 pixels to the right lowers the rig's y offset rotation by more than 1.
        Assert.True(rig.offsetRotation.y < -1f);
        Transform labels = EngineHost.Find("Labels").transform;
        Assert.True((labels.rotation * Vector3.forward - camera.transform.rotation * Vector3.forward).magnitude < 1e-3f);
        Play.Run("call MouseControlledRotation ResetOffset");
        Assert.Equal(Vector3.zero, rig.offsetRotation);
        Play.Run("scroll -100", "frames 120");
        // Zooming is clamped: a large scroll out stops near z = -30, and a large scroll in stops
        // near z = -5.
        Assert.InRange(camera.transform.localPosition.z, -30.01f, -29.9f);
        Play.Run("scroll 100", "frames 120");
        Assert.InRange(camera.transform.localPosition.z, -5.1f, -4.99f);
    }

    [Fact]
    public void SaveLoadAndClipboard()
    {
        // Job 18: save to Chibre.json, load it from its button, a missing save, the clipboard.
        Build((1, KeyCode.None), (2, KeyCode.R));
        // Leaving creation mode has already put the layout JSON on the clipboard, and saving
        // writes exactly the same text.
        string json = EngineHost.Clipboard;
        Assert.Contains("{\"componentID\":2,\"componentAssignedKey\":" + (int)KeyCode.R + ",", json);
        Play.Run("ui SaveButton");
        Assert.Equal(json, File.ReadAllText(Path.Combine(Play.DataPath, "Saves", "Chibre.json")));
        Assert.Contains("LoadButtonText: Chibre", Play.Screen());
        Play.AddPart(3);
        Play.Run("press B", "frames 3");
        Assert.Equal(3, NetworkShip.Me.ShipComponentList.Count);
        // Loading the saved ship replaces the three-part layout with the saved two parts and their
        // keys, and shows the save's name.
        Play.Run("ui LoadButton(Clone)", "frames 3");
        Assert.Equal(new[] { 1, 2 }, NetworkShip.Me.ShipComponentList.Select(p => p.ComponentID));
        Assert.Equal(KeyCode.R, NetworkShip.Me.ShipComponentList[1].AssignedKey);
        Assert.Equal("Chibre", Play.Find<TMP_Text>("ShipNameText").text);
        // A missing save logs a warning and a sync failure, and leaves the current ship unchanged.
        Play.Run("call NetworkShip AskLoadShip Nope");
        Assert.Contains("[Warning] Le vaisseau est introuvable : ", Play.Log);
        Assert.Contains("Impossible de synchroniser le vaisseau Nope.", Play.Log);
        Assert.Equal(2, NetworkShip.Me.ShipComponentList.Count);
    }

    [Fact]
    public void RespawnButton()
    {
        // Job 19: fly away, then the respawn button brings the ship back to the spawn, stopped.
        Build((2, KeyCode.R));
        Play.Run("hold R", "frames 20", "release R");
        Assert.True(NetworkShip.Me.transform.position.x > 1f);
        Play.Run("ui RespawnButton", "frames 2");
        // Respawn puts the ship exactly at the spawn point (0, 20, 0) and clears its velocity.
        Assert.Equal(new Vector3(0f, 20f, 0f), NetworkShip.Me.transform.position);
        Assert.Equal(Vector3.zero, NetworkShip.Me.GetVelocity());
    }
}
