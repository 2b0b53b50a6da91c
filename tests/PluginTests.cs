using System.IO;
using QoLChestsShareItemsCompat;
using RoR2;
using ShareItemsWithMoreFun;
using UnityEngine;
using Xunit;

// The stand-ins hold static state; all tests stay in this one class, so xunit runs them one at a time.
public class PluginTests
{
    private const string Detected = "[Info] ShareItemsWithMoreFun local chest state detected; bridge active in stages.";
    private readonly StringWriter log = new StringWriter();
    private readonly GameObject host = new GameObject();

    /// <summary>
    /// Console output goes to the log before the plugin is added, so the log also holds the line
    /// the plugin writes as it is added.
    /// </summary>
    public PluginTests()
    {
        System.Console.SetOut(log);
        // These singletons are static and would otherwise still hold the Run and Stage from an
        // earlier test.
        Run.instance = null;
        Stage.instance = null;
        host.AddComponent<Plugin>();
    }

    [Fact]
    public void LoadingLogsTheLoadLine()
    {
        Assert.Equal("[Info] Highlight-only bridge initialized (idle outside runs).", log.ToString().Trim());
    }

    [Fact]
    public void OutsideARunOrStageNothingIsResolvedOrChanged()
    {
        Lit<ManagedChest>(out var chest).Open(0);
        new GameObject().AddComponent<Run>();
        // A Run without a Stage, then a Stage without a Run (Run.instance is cleared first):
        // neither pair may change the opened chest.
        Frame(0f);
        Run.instance = null;
        new GameObject().AddComponent<Stage>();
        Frame(0.5f);
        Assert.True(chest.isOn);
        Assert.DoesNotContain("ShareItemsWithMoreFun", log.ToString());
    }

    [Fact]
    public void TheApiIsResolvedOnceAtTheFirstCheckInAStage()
    {
        StartStage();
        Frame(0f);
        Frame(0.5f);
        // Splitting on the line gives one more part than it has matches, so one detection gives
        // two parts and a count of 1.
        Assert.Equal(1, log.ToString().Split(Detected).Length - 1);
    }

    [Fact]
    public void OpenedChestsGoDarkWhileUnopenedDestroyedAndDarkOnesAreSkipped()
    {
        StartStage();
        Lit<ManagedChest>(out var opened).Open(0);
        Lit<ManagedChest>(out var unopened);
        var destroyed = Lit<ManagedChest>(out var destroyedLight);
        destroyed.Open(0);
        Object.Destroy(destroyed);
        new GameObject().AddComponent<ManagedChest>().Open(0);
        // Only a highlight both disabled and off counts as dark; one half off is still turned off.
        Lit<ManagedChest>(out var disabled).Open(0);
        disabled.enabled = false;
        Lit<ManagedChest>(out var unlit).Open(0);
        unlit.isOn = false;
        Frame(0f);
        // This passes only when all four flags are false: opened is both off and disabled,
        // disabled is now off too, and unlit is now disabled too.
        Assert.False(opened.isOn || opened.enabled || disabled.isOn || unlit.enabled);
        Assert.True(unopened.isOn && destroyedLight.isOn);
        Assert.DoesNotContain("[Warning]", log.ToString());
    }

    [Fact]
    public void ShopsClosedForAllLocalPlayersGoDark()
    {
        StartStage();
        // With one local player, closing for player 0 satisfies ClosedForAllLocalPlayers.
        MultiShopHooks.Close(Lit<MultiShopController>(out var closed), 0);
        Lit<MultiShopController>(out var open);
        Frame(0f);
        Assert.False(closed.isOn || closed.enabled);
        Assert.True(open.isOn);
    }

    [Fact]
    public void ChestsAreCheckedEveryHalfSecondAndShopsEveryTwoSeconds()
    {
        StartStage();
        var chest = Lit<ManagedChest>(out var chestLight);
        var shop = Lit<MultiShopController>(out var shopLight);
        Frame(0f);
        chest.Open(0);
        MultiShopHooks.Close(shop, 0);
        // The first check ran at 0 s, so the next chest check is due at 0.5 s; at 0.4 s the chest
        // still shows lit even though it is open.
        Frame(0.4f);
        Assert.True(chestLight.isOn);
        Frame(0.5f);
        Assert.False(chestLight.isOn);
        Frame(1f);
        // Shops were last checked at 0 s, so they stay lit through 1.5 s and go dark at 2 s.
        Frame(1.5f);
        Assert.True(shopLight.isOn);
        Frame(2f);
        Assert.False(shopLight.isOn);
    }

    private static void StartStage()
    {
        new GameObject().AddComponent<Run>();
        new GameObject().AddComponent<Stage>();
    }

    private static T Lit<T>(out Highlight highlight) where T : Component, new()
    {
        // The Highlight is added to the same object before T, the way the example program builds
        // each item.
        var item = new GameObject();
        highlight = item.AddComponent<Highlight>();
        highlight.isOn = true;
        return item.AddComponent<T>();
    }

    private void Frame(float time)
    {
        Time.unscaledTime = time;
        host.SendMessage("Update");
    }
}
