/*
 * Drives the ship creator through hosted games and checks the ship's parts, the shop items, the
 * info panel and the on-screen texts. Every test first calls Play.Host, then sends scripted
 * commands to Play.Run: press, ui, type, slide, call, mouse, click and frames. The frames steps
 * give the UI and the ship time to update before the assertions read them. The static helpers read
 * live state: the local ship's parts, the active objects with a given name, and the shop items
 * among them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class CreatorTests
{
    static ShipComponentBase[] Parts() => NetworkShip.Me.GetComponentsInChildren<ShipComponentBase>();

    /// <summary>
    /// Only objects active in the hierarchy count, so inactive clones with the same name are not
    /// counted.
    /// </summary>
    static GameObject[] Active(string name) => EngineHost.GameObjects.Where(g => g.activeInHierarchy && g.name == name).ToArray();

    static ItemShop[] Items() => Active("ItemShop(Clone)").Select(g => g.GetComponent<ItemShop>()).ToArray();

    static string Info() => Play.Find<TMPro.TMP_Text>("InfoText").text;

    [Fact]
    public void BuildModeRebuildsWithFreshIdsAndKeys()
    {
        // Job 8: B opens the creator and freezes the ship; B again rebuilds it from its layout.
        Play.Host();
        Play.Run("press B", "frames 2");
        Assert.NotNull(EngineHost.Find("ShipCreatorPanel"));
        Assert.True(NetworkShip.Me.GetComponent<Rigidbody>().isKinematic);
        Play.AddPart(6).SetAssignedKey(KeyCode.K);
        ShipComponentBase hull = Play.AddPart(1);
        hull.XPosition = 1.5f;
        hull.SetAssignedKey(KeyCode.Space);
        // Instance IDs follow the order in which parts were added, starting at 0.
        Assert.Equal(new ulong[] { 0, 1 }, Parts().Select(p => p.ComponentInstanceID));
        Play.Run("press B", "frames 3");
        ShipComponentBase[] parts = Parts();
        Assert.Null(EngineHost.Find("ShipCreatorPanel"));
        Assert.False(NetworkShip.Me.GetComponent<Rigidbody>().isKinematic);
        // The rebuilt ship keeps the order, the instance IDs, the keys and the offsets that were
        // set while building.
        Assert.Equal(new[] { 6, 1 }, parts.Select(p => p.ComponentID));
        Assert.Equal(new ulong[] { 0, 1 }, parts.Select(p => p.ComponentInstanceID));
        Assert.Equal(new[] { KeyCode.K, KeyCode.Space }, parts.Select(p => p.AssignedKey).ToArray());
        Assert.Equal(1.5f, parts[1].XPosition);
    }

    [Fact]
    public void ShopLimitsSearchAndFilters()
    {
        // Job 9: the limited shop, the unlimited one, name search, quantum filter, no result.
        Play.Host();
        Play.Run("press B", "ui ShopTab", "frames 2");
        // In the default limited shop only component 6 is offered, with 15 in stock, under one
        // guild header.
        ItemShop item = Assert.Single(Items());
        Assert.Equal(6, item.ComponentReference.ComponentID);
        Assert.Contains("GuildNameText: Propulsion Vega", Play.Screen());
        Assert.Contains("AmountText: 15", Play.Screen());
        Assert.Single(Active("GuildName(Clone)"));
        Play.Run("call ShipInventory SetInventoryLimitType Unlimited", "frames 2");
        // Unlimited mode lists all six components in three guild groups and hides the stock
        // counts.
        Assert.Equal(6, Items().Length);
        Assert.Equal(3, Active("GuildName(Clone)").Length);
        Assert.DoesNotContain("AmountText", Play.Screen());
        Play.Run("type SearchField RÉACTEUR", "frames 1");
        // An upper-case, accented query still finds components 2 and 6, so the search does not
        // depend on case.
        Assert.Equal(new[] { 2, 6 }, Items().Select(i => i.ComponentReference.ComponentID).OrderBy(i => i));
        // Resets the search text, so that only the quantum filter added next narrows the list,
        // leaving component 4.
        Play.Run("type SearchField  ", "frames 1");
        ShopSearchSystem.Instance.AddFilter(new FilterMask("IsQuantum", true));
        Play.Run("frames 1");
        Assert.Equal(4, Assert.Single(Items()).ComponentReference.ComponentID);
        Assert.DoesNotContain("Aucun résultat", Play.Screen());
        // The quantum filter stays on; with a query that matches nothing, the list is empty and
        // the no-result label is shown.
        Play.Run("type SearchField zzz", "frames 1");
        Assert.Empty(Items());
        Assert.Contains("NoResultText: Aucun résultat", Play.Screen());
    }

    [Fact]
    public void InfoPanelFromShopAndDebugShop()
    {
        // Job 10: a shop item and a debug shop cell both fill the info panel with the part's figures.
        Play.Host();
        Play.Run("press B", "ui ShopTab", "ui ItemShop(Clone)", "frames 1");
        string info = Info();
        // The info text keeps its bold and underline rich-text tags, so the checks include the
        // closing tags. A part that is not quantum gets no Quantum line.
        Assert.Contains("Nom</u></b> : Réacteur d'entraînement", info);
        Assert.Contains("Type de composant</u></b> : Reactor", info);
        Assert.Contains("Masse</u></b> : 40 kg", info);
        Assert.Contains("Friction</u></b> : 1 N", info);
        Assert.Contains("Force</u></b> : 2500 N", info);
        Assert.DoesNotContain("Quantum", info);
        Assert.NotNull(EngineHost.Find("AddComponentButton"));
        Play.Run("ui Cell0", "frames 1");
        info = Info();
        Assert.Contains("Nom</u></b> : Coque légère", info);
        Assert.Contains("Masse</u></b> : 100 kg", info);
        Assert.Contains("Friction</u></b> : 4 N", info);
    }

    [Fact]
    public void HoverAndClickSelect()
    {
        // Job 11: the added part is selected; hovering shows the hover colour, a click selects it.
        Play.Host();
        // A newly added part is selected right away, so its outline shows the selected colour.
        Outline outline = Play.AddPart(6).GetComponent<Outline>();
        Play.Run("frames 1");
        Assert.True(outline.enabled);
        Assert.Equal(ShipCreator.SelectedColor, outline.OutlineColor);
        Play.Run("ui ShopTab", "frames 1");
        Assert.False(outline.enabled);
        // The test expects the part to be under the pointer at 960,540; hovering switches its
        // outline to the hover colour.
        Play.Run("mouse 960 540", "frames 2");
        Assert.True(outline.enabled);
        Assert.Equal(ShipCreator.HoverColor, outline.OutlineColor);
        Play.Run("click", "frames 1");
        Assert.Equal(ShipCreator.SelectedColor, outline.OutlineColor);
        // Moving the pointer away from a selected part leaves it outlined in the selected colour,
        // not unlit.
        Play.Run("mouse 0 0", "frames 1");
        Assert.True(outline.enabled);
        Assert.Equal(ShipCreator.SelectedColor, outline.OutlineColor);
        // Leaving creation mode while a part is hovered drops the hover: back in it, a click on nothing selects nothing.
        Play.Run("ui ShopTab", "mouse 960 540", "frames 2", "press B", "frames 3", "mouse 0 0", "press B", "frames 2");
        // Cell0 fills the info panel, and a click on empty space must leave that selection in
        // place without logging an error.
        Play.Run("ui ShopTab", "ui Cell0", "click", "frames 1");
        Assert.Equal("Coque légère", ShipCreator.Instance.SelectedInfoShipComponent.Name);
        Assert.DoesNotContain("[Error]", Play.Log);
    }

    [Fact]
    public void MoveTurnSnapAndBounds()
    {
        // Job 12: +/- keys step and clamp, the slider and the field set the selected axis.
        Play.Host();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The invariant culture lets "2.3" parse with a dot and makes the field show "2.5". The
        // finally block restores the culture so it does not leak past this test.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            ShipComponentBase part = Play.AddPart(6);
            Play.Run("ui TransformTab", "ui CoordinateButtonX", "press KeypadPlus");
            Assert.Equal(0.5f, part.XPosition);
            // Twelve presses of 0.5 would give 6, but X is clamped at 5.
            for (int i = 0; i < 11; i++)
            {
                Play.Run("press KeypadPlus");
            }
            Assert.Equal(5f, part.XPosition);
            Assert.Contains("CoordinateX: 5", Play.Screen());
            Play.Run("press KeypadMinus");
            Assert.Equal(4.5f, part.XPosition);
            Play.Run("ui CoordinateButtonA", "press KeypadMinus");
            // Rotation steps by 15 degrees and wraps: 0 - 15 gives 345.
            Assert.Equal(345f, part.AlphaRotation, 3);
            Play.Run("slide TransformSlider 4");
            // The slider sets the value in steps: 4 × 15 = 60 degrees for rotation, and below -3 ×
            // 0.5 = -1.5 for position.
            Assert.Equal(60f, part.AlphaRotation, 3);
            Play.Run("ui CoordinateButtonY", "slide TransformSlider -3");
            Assert.Equal(-1.5f, part.YPosition);
            Play.Run("type TransformField 2.3");
            // Typed values snap to the 0.5 grid: 2.3 becomes 2.5, and the field is rewritten to
            // show it.
            Assert.Equal(2.5f, part.YPosition);
            Assert.Equal("2.5", Play.Find<TMPro.TMP_InputField>("TransformField").text);
            Play.Run("type TransformField 7");
            // 7 lies beyond the bound of 5, so it is refused and the old 2.5 stays, rather than
            // being clamped.
            Assert.Equal(2.5f, part.YPosition);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void CopyPasteAndMirror()
    {
        // Job 12: copy / paste between axes of the same kind only, and mirror.
        Play.Host();
        ShipComponentBase part = Play.AddPart(6);
        Play.Run("ui TransformTab", "ui CoordinateButtonX", "type TransformField 2", "ui CopyButton");
        Play.Run("ui CoordinateButtonZ", "ui PasteButton");
        Assert.Equal(2f, part.ZPosition);
        // A position value pasted onto a rotation axis is ignored, so alpha stays 0.
        Play.Run("ui CoordinateButtonA", "ui PasteButton");
        Assert.Equal(0f, part.AlphaRotation);
        Play.Run("type TransformField 30", "ui CopyButton", "ui CoordinateButtonB", "ui PasteButton");
        Assert.Equal(30f, part.BetaRotation, 3);
        Assert.Contains("CoordinateB: 30", Play.Screen());
        // Mirroring negates a position (2 to -2) and adds 180 degrees to a rotation (30 to 210);
        // beta is left alone.
        Play.Run("ui MirrorX", "ui MirrorA");
        Assert.Equal(-2f, part.XPosition);
        Assert.Equal(210f, part.AlphaRotation, 3);
        Assert.Equal(30f, part.BetaRotation, 3);
    }

    [Fact]
    public void DuplicateKeepsPlaceAndDeleteRemoves()
    {
        // Job 12: a copy keeps position and rotation (alpha 90 stays 90); Delete removes the selected part.
        Play.Host();
        ShipComponentBase part = Play.AddPart(6);
        Play.Run("ui TransformTab", "ui CoordinateButtonA", "type TransformField 90");
        Play.Run("ui CoordinateButtonY", "type TransformField 1");
        // The button and the D key each make one copy, giving three parts in all.
        Play.Run("ui DuplicateButton", "press D", "frames 1");
        ShipComponentBase[] parts = Parts();
        Assert.Equal(3, parts.Length);
        Assert.All(parts, p => Assert.Equal(90f, p.AlphaRotation, 3));
        Assert.All(parts, p => Assert.Equal(1f, p.YPosition, 3));
        Assert.All(parts, p => Assert.Equal(6, p.ComponentID));
        Play.Run("press Delete", "frames 1");
        Assert.Equal(2, Parts().Length);
        // The original part is still alive after Delete, so the part removed is the selected copy.
        // With nothing selected afterwards, the delete button is gone.
        Assert.True(part);
        Assert.Null(EngineHost.Find("DeleteButton"));
    }

    [Fact]
    public void KeyBindingValidateDenyEscape()
    {
        // Job 13: a validated key is shown by name; deny and Escape keep the old key.
        Play.Host();
        ShipComponentBase part = Play.AddPart(6);
        Play.Run("ui TransformTab");
        Assert.Contains("AssignedKeyText: Non attribuée", Play.Screen());
        Play.Run("ui SetKeyButton", "press Return");
        // The waiting key is shown by its localized name: Return appears as "Entrée".
        Assert.Contains("KeyWaitAssignedText: Entrée", Play.Screen());
        // The frames steps let the key-binding panel close before the test checks that it is gone.
        Play.Run("ui ValidateKeyButton", "frames 12");
        Assert.Equal(KeyCode.Return, part.AssignedKey);
        Assert.Contains("AssignedKeyText: Entrée", Play.Screen());
        Assert.Null(EngineHost.Find("KeyBindingPanel"));
        Play.Run("ui SetKeyButton", "press LeftShift");
        Assert.Contains("KeyWaitAssignedText: Left Shift", Play.Screen());
        Play.Run("ui DenyKeyButton", "frames 12");
        Assert.Equal(KeyCode.Return, part.AssignedKey);
        Play.Run("ui SetKeyButton", "frames 2");
        Assert.NotNull(EngineHost.Find("KeyWaitText"));
        // Escape cancels the wait like the deny button: the panel closes and the bound key stays
        // Return.
        Play.Run("press Escape", "frames 12");
        Assert.Null(EngineHost.Find("KeyBindingPanel"));
        Assert.Equal(KeyCode.Return, part.AssignedKey);
        Assert.Contains("AssignedKeyText: Entrée", Play.Screen());
    }

    [Fact]
    public void RandomInventoryShownWhenLimitTypeSwitches()
    {
        // Job 20: a random inventory within [min, max) appears when the limit type switches back.
        Play.Host();
        Play.Run("press B", "ui ShopTab", "call ShipInventory SetInventoryLimitType Unlimited",
            "call ShipInventory GenerateRandomInventory 3 5", "frames 1");
        // In unlimited mode every item reports -1 as its amount.
        Assert.All(Items(), i => Assert.Equal(-1, i.CurrentAmount));
        Play.Run("call ShipInventory SetInventoryLimitType Limited", "frames 1");
        ItemShop[] items = Items();
        Assert.Equal(6, items.Length);
        // GenerateRandomInventory 3 5 gives amounts of 3 or 4, so the upper bound is excluded. The
        // amounts only appear once the mode is switched back to limited.
        Assert.All(items, i => Assert.InRange(i.CurrentAmount, 3, 4));
        string screen = Play.Screen();
        Assert.All(items, i => Assert.Contains("AmountText: " + i.CurrentAmount, screen));
    }

    [Fact]
    public void LoadSkipsMissingPart()
    {
        // Issue 4 item 5: a part missing from the database is logged and skipped; the rest is built.
        Play.Host();
        NetworkShip.Me.AskLoadShip(new List<ShipComponentObjectSerializable>
        {
            new ShipComponentObjectSerializable { componentID = 99 },
            new ShipComponentObjectSerializable { componentID = 2, xPosition = 1f },
        });
        Play.Run("frames 2");
        Assert.Contains("Impossible de récupérer le composant avec l'identifiant : 99.", Play.Log);
        ShipComponentBase part = Assert.Single(Parts());
        Assert.Equal(2, part.ComponentID);
        // The missing part is skipped before IDs are given out, so the one part that is built gets
        // instance ID 0.
        Assert.Equal(0ul, part.ComponentInstanceID);
        Assert.Equal(1f, part.XPosition);
    }
}
