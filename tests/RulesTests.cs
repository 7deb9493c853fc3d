/*
 * Unit checks of game rules and helpers: localized lookups and language switching, network
 * serialization of a ship part layout, list conversions, the shop's name filter, vector snapping,
 * name spacing and metadata flags. Tests that read the game's singletons call Play.Boot first,
 * which resets the engine and runs until the main scene is up. The others work on plain values.
 * The localization test changes the shared language and restores locale 0 at the end, because
 * later tests read strings in that locale.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;
using static Utilities.Utilities;
using L = Strings.LocalizedString;
using S = Strings.Strings;

public class RulesTests
{
    // Job 2: lookups across the tables, missing keys, formats, locale choice and language switch.
    [Fact]
    public void LocalizedStrings()
    {
        Play.Boot();
        var locales = LocalizationSettings.AvailableLocales.Locales;
        try
        {
            Assert.Equal("Connexion aux services...", L.GetData("loading_auth"));
            Assert.Equal("Rejoindre", L.GetData("menu_join"));
            // A key with no entry comes back unchanged, not null or empty, so missing text shows
            // its key.
            Assert.Equal("no_such_key", L.GetData("no_such_key"));
            // Extra arguments fill the composite-format slots: {0} takes Ann and {1} takes 3.
            Assert.Equal("Hi Ann 3", L.GetData("Hi {0} {1}", "Ann", 3));
            // Out-of-range indexes, whether below zero or equal to Count, fall back to the first
            // locale instead of throwing; S.GetLocale does the same with -3.
            Assert.Same(locales[0], L.GetLocale(-1));
            Assert.Same(locales[0], L.GetLocale(locales.Count));
            Assert.Same(locales[1], S.GetLocale(1));
            Assert.Same(locales[0], S.GetLocale(-3));
            Assert.Equal("Rejoindre", S.GetData("menu_join"));
            // The language switch is visible through both L and S, as the three asserts after it
            // show.
            L.SetLanguage(L.GetLocale(1));
            Assert.Equal("Join", L.GetData("menu_join"));
            Assert.Equal("Signing in...", L.GetData("loading_try_auth"));
            Assert.Equal("Join", S.GetData("menu_join"));
        }
        finally
        {
            // This runs even when an assert fails, so the shared language is back at locale 0 for
            // the next test.
            L.SetLanguage(L.GetLocale(0));
        }
    }

    // Job 29: a part layout reads back equal; list and native list conversions keep order and count.
    [Fact]
    public void LayoutRoundTrips()
    {
        var part = new ShipComponentObjectSerializable
        {
            componentID = 4, componentAssignedKey = (int)KeyCode.Space, alphaRotation = 90f, betaRotation = -45.5f,
            xPosition = 1.5f, yPosition = -2f, zPosition = 0.25f,
        };
        var writer = new BufferSerializerWriter();
        // Every field, including negative and fractional floats, must survive the write and read
        // into a blank instance for the equality below to hold.
        part.NetworkSerialize(new BufferSerializer<BufferSerializerWriter>(writer));
        var read = new ShipComponentObjectSerializable();
        read.NetworkSerialize(new BufferSerializer<BufferSerializerReader>(new BufferSerializerReader(writer.ToArray())));
        Assert.Equal(part, read);

        // The list holds read, which equals part, so the conversion must keep duplicates as well
        // as order.
        var list = new List<ShipComponentObjectSerializable> { part, new ShipComponentObjectSerializable { componentID = 2 }, read };
        NativeList<ShipComponentObjectSerializable> native = ListToNative(list, Allocator.Temp);
        Assert.Equal(list, NativeToList<int>(native));
        native.Dispose();
        Assert.Empty(NativeToList<int>(new NativeList<ShipComponentObjectSerializable>(Allocator.Temp)));
    }

    // Issue 2: the shop's name search: partial, case and space insensitive; empty shows all.
    [Fact]
    public void ShopNameSearch()
    {
        Play.Boot();
        SearchFilters<ShipComponentBase> filters = ShopSearchSystem.Instance.GetFilters();
        // Names are sorted so the asserts don't depend on the filter's output order.
        string[] Shown() => filters.GetFilteredElements().Select(e => e.ComponentName).OrderBy(n => n).ToArray();
        // Upper case, surrounding spaces and a partial name still match.
        filters.SetSearchName("  IONIQUE ");
        Assert.Equal(new[] { "Réacteur ionique" }, Shown());
        filters.SetSearchName("réacteur");
        Assert.Equal(new[] { "Réacteur d'entraînement", "Réacteur ionique" }, Shown());
        filters.SetSearchName("");
        Assert.Equal(6, Shown().Length);
        // Removing a mask that was never added reports false.
        Assert.False(filters.RemoveFilter(new FilterMask("NormA", true)));
        filters.AddFilter(new FilterMask("IsQuantum", true));
        // The mask still matches despite the leading space and lower case. The count that follows
        // shows no filter is left.
        Assert.True(filters.RemoveFilter(new FilterMask(" isquantum", true)));
        Assert.Equal(6, Shown().Length);
    }

    // Issue 2: snapping sends halves to even; spaces go before inner capitals.
    [Fact]
    public void SnapAndSpacing()
    {
        // Each component goes to the nearest multiple of the step, with halves to even: 1.3/0.5 =
        // 2.6 gives 1.5, 1.25/0.5 = 2.5 gives 2 so 1, and 0.75/0.5 = 1.5 gives 2 so 1.
        Assert.Equal(new Vector3(1.5f, 1f, 1f), new Vector3(1.3f, 1.25f, 0.75f).SnapToStep(0.5f));
        // With step 15: -7.6 gives -0.51 so -15, 7.5 gives 0.5 so 0 (even), and 22.5 gives 1.5 so
        // 30.
        Assert.Equal(new Vector3(-15f, 0f, 30f), new Vector3(-7.6f, 7.5f, 22.5f).SnapToStep(15f));
        Assert.Equal("Ship Body", AddSpaceBeforeUppercase("ShipBody"));
        // Each capital after the first gets a space, even right after another capital; empty stays
        // empty and null stays null.
        Assert.Equal("A I", AddSpaceBeforeUppercase("AI"));
        Assert.Equal("", AddSpaceBeforeUppercase(""));
        Assert.Null(AddSpaceBeforeUppercase(null));
    }

    // Issue 2: every bool flag of a part's metadata, by name.
    [Fact]
    public void MetadataToDictionary()
    {
        var flags = new ShipComponentMetadata { IsQuantum = true, NormC = true }.ToDictionary();
        // Unset flags are present as false rather than left out.
        Assert.Equal(new Dictionary<string, bool> { ["IsQuantum"] = true, ["NormA"] = false, ["NormB"] = false, ["NormC"] = true }, flags);
    }
}
