/*
 * Drives the game through Program's text command interface and then checks live objects,
 * components, the active scene and console output. xUnit makes a new GameTests for each test, and
 * its constructor captures Console output and restarts the host. Most tests first run Play plus a
 * wait to reach level 1. They then drag palette parts onto slots, inject pulses from the pool with
 * Fire, and advance game time with wait commands.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps its state in statics: one test at a time, each starting the host afresh.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Points at (0, 0) and clicks. PlayStartsLevelOneKeepingOneMusic shows that this loads build
    /// index 1.
    /// </summary>
    const string Play = "mouse 0 0;press left;release left";
    /// <summary>
    /// Collects everything written to Console. Tests search it for "NExt Levl Receiver" and count
    /// "Loaded scene 1" in it.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // The redirect comes before Start, so messages written while starting are captured too.
        Console.SetOut(output);
        Program.Start();
    }

    static void Run(string commands)
    {
        // Each piece between semicolons goes to Command in order, untrimmed.
        foreach (string line in commands.Split(';'))
            Program.Command(line);
    }

    /// <summary>Drags palette button k onto the slot at (x, y).</summary>
    static void Place(int k, int x, int y) => Run($"mouse {k} -9;press left;mouse {x} {y};release left");

    /// <summary>
    /// Names are matched exactly, so spawned copies need their "(Clone)" suffix. Find gives null
    /// when nothing matches, which the Shadow check relies on.
    /// </summary>
    static GameObject Find(string name) => Engine.Live().Find(g => g.name == name);
    /// <summary>
    /// Objects lacking component T give null and are dropped.
    /// </summary>
    static T[] All<T>() => Engine.Live().Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
    static string Title => Find("Component Title").GetComponent<Text>().text;
    /// <summary>
    /// The red channel of this child sprite serves as the receiver's fill level in the channel
    /// tests.
    /// </summary>
    static Color32 ReceiverColour => Find("Receiver").transform.GetChild(0).GetComponent<SpriteRenderer>().color;

    static DataBlock Fire(float power, float x, float y, Vector2 direction, int channel = 0)
    {
        // The pulse comes from the GM object's pool rather than being created, so it starts active
        // only once initDataBlock runs.
        DataBlock block = GameObject.FindGameObjectWithTag("GM").GetComponent<GM>().poolController.getDataBlock();
        block.transform.localPosition = new Vector3(x, y, 0);
        block.initDataBlock(power, direction, channel);
        return block;
    }

    /// <summary>Plays level 1, puts part k on slot (6,-6) and fires a pulse into it from the left.</summary>
    static DataBlock[] ThroughPart(int k, float power)
    {
        // The two seconds let the level finish arriving before a part is placed, as in the other
        // post-intro tests.
        Run(Play + ";wait 2");
        Place(k, 6, -6);
        Run("wait 0.1");
        // The pulse starts one unit left of the slot at (6, -6) and heads right into the part.
        Fire(power, 5, -6, Vector2.right);
        Run("wait 0.1");
        // Keeping only y below -3 leaves out the sender's own pulses, which travel along y = -2.
        return All<DataBlock>().Where(b => b.transform.position.y < -3).ToArray();
    }

    [Fact]
    public void PlayStartsLevelOneKeepingOneMusic()
    {
        Run(Play + ";wait 0.1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Single(All<AudioController>());
    }

    [Fact]
    public void LevelStartShowsTextsThenFadesAndMovesSenderAndReceiverOntoSlots()
    {
        Run(Play);
        Assert.Equal(1f, Find("Intro").GetComponent<CanvasGroup>().alpha);
        Assert.Equal("Level 1", Find("Title").GetComponent<Text>().text);
        Run("wait 2.5");
        Assert.Equal(0f, Find("Intro").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(new Vector3(1, -2, 0), Find("Sender").transform.position);
        Assert.Equal(new Vector3(7, -4, 0), Find("Receiver").transform.position);
    }

    [Fact]
    public void SenderFiresShrinkingPulsesInItsColour()
    {
        Run(Play + ";wait 3");
        // Every pulse moves right at the same speed, so sorting by x puts the newest first. The
        // last assertion therefore says pulses shrink as they age.
        DataBlock[] pulses = All<DataBlock>().OrderBy(b => b.transform.position.x).ToArray();
        Assert.InRange(pulses.Length, 4, 6);
        Assert.All(pulses, b => Assert.Equal(new Color32(255, 0, 0, 255), (Color32)b.mySprite.color));
        Assert.All(pulses, b => Assert.Equal(new Vector3(5, 0, 0), b.GetComponent<Rigidbody>().velocity));
        Assert.True(pulses[0].myBlock.localScale.x > pulses[^1].myBlock.localScale.x);
    }

    [Fact]
    public void PulseVanishesAtPowerTen()
    {
        Run(Play + ";wait 2");
        DataBlock block = Fire(12, 3, -6, Vector2.right);
        // The pulse survives 0.02 seconds but not 0.08, bracketing when its power falls from 12 to
        // the vanishing point of ten.
        Run("wait 0.02");
        Assert.True(block.gameObject.activeSelf);
        Run("wait 0.06");
        Assert.False(block.gameObject.activeSelf);
    }

    [Fact]
    public void ReceiverFillsFromItsChannelAndDrainsOverTime()
    {
        Run(Play + ";wait 2");
        byte before = ReceiverColour.r;
        // The pulse is fired straight down from one unit above the receiver at (7, -4).
        Fire(100, 7, -3, new Vector2(0, -1));
        Run("wait 0.2");
        Assert.True(ReceiverColour.r > before + 30);
        Run("wait 10");
        Assert.True(ReceiverColour.r < before);
        Assert.True(Find("gg").GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void WrongChannelDrainsReceiver()
    {
        Run(Play + ";wait 2");
        byte before = ReceiverColour.r;
        // Channel 1 does not match this receiver, so the same pulse that fills on channel 0 drains
        // it instead.
        Fire(100, 7, -3, new Vector2(0, -1), 1);
        Run("wait 0.2");
        Assert.True(ReceiverColour.r < before - 30);
    }

    [Fact]
    public void FedReceiverWinsAndLoadsNextLevel()
    {
        Run(Play + ";wait 2");
        // Part 0 turns right. On (7, -2), in the sender's path, it sends pulses down onto the
        // receiver at (7, -4).
        Place(0, 7, -2);
        // The loop waits in 0.1 second steps, up to ten seconds, until the receiver's win message
        // appears.
        for (int i = 0; i < 100 && !output.ToString().Contains("NExt Levl Receiver"); i++)
            Run("wait 0.1");
        Assert.True(Find("ready").GetComponent<ParticleSystem>().isPlaying);
        Assert.False(GameObject.FindGameObjectWithTag("GM").GetComponent<GM>().canClick);
        Run("wait 0.7");
        Assert.True(Find("Blink").activeSelf);
        Run("wait 3");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void EmptyReceiverShowsGameOverAndReloadsLevel()
    {
        // With nothing fed, the receiver empties within 14 seconds.
        Run(Play + ";wait 14");
        Assert.Equal("GG", Find("Title").GetComponent<Text>().text);
        Run("wait 1");
        Assert.Equal(1f, Find("Intro").GetComponent<CanvasGroup>().alpha);
        Run("wait 3");
        // Splitting on the marker gives one more piece than there are occurrences. Two loads mean
        // the first Play plus one reload.
        Assert.Equal(2, output.ToString().Split("Loaded scene 1").Length - 1);
        Assert.Equal("Level 1", Find("Title").GetComponent<Text>().text);
    }

    [Fact]
    public void PaletteSwitcherIsPlacedWithItsChannelAndOptionsOpen()
    {
        Run(Play + ";wait 2");
        Place(6, 6, -6);
        SwitcherComponent switcher = Assert.Single(All<SwitcherComponent>());
        // A switcher taken from palette button 6 arrives already set to channel 2.
        Assert.Equal(2, switcher.switcherChannel);
        Assert.Equal(new Vector3(6, -6, 0), switcher.transform.position);
        Assert.Equal("Switcher", Title);
    }

    [Fact]
    public void PlacedPartMovesToAnotherFreeSlot()
    {
        Run(Play + ";wait 2");
        Place(2, 6, -6);
        // A placed part is dragged from its own slot to the free slot two units right.
        Run("mouse 6 -6;press left;mouse 8 -6;release left");
        Assert.Equal(new Vector3(8, -6, 0), Assert.Single(All<SplitterComponent>()).transform.position);
    }

    [Fact]
    public void DragIsCancelledByRightClickOrReleaseOverNoSlot()
    {
        Run(Play + ";wait 2");
        // Pressing right while dragging cancels it, leaving no Shadow behind.
        Run("mouse 0 -9;press left;mouse 6 -6;press right;release right;release left");
        Assert.Null(Find("Shadow"));
        // Nothing is at (20, 20) to drop onto, so no part is created.
        Place(0, 20, 20);
        Assert.Empty(All<DataComponent>());
    }

    [Fact]
    public void OccupiedSlotDoesNotHighlight()
    {
        Run(Play + ";wait 2");
        Place(0, 6, -6);
        Place(1, 6, -6);
        Assert.Single(All<DataComponent>());
        // The occupied slot keeps its plain grey of 128 rather than a highlight colour.
        Assert.Equal(new Color32(128, 128, 128, 255), (Color32)Engine.Live().Find(g => g.name == "Slot(Clone)" && g.transform.position == new Vector3(6, -6, 0)).GetComponent<Image>().color);
    }

    [Fact]
    public void OptionsShowTurnAndSellPartsButNotSenders()
    {
        Run(Play + ";wait 2");
        Place(0, 6, -6);
        // This opens and then cancels a drag, so the next right-clicks are not taken as drag
        // input.
        Run("mouse 0 -9;press left;press right;release right;release left");
        // Right-clicking the sender at (1, -2) leaves the default title, so senders offer no
        // options.
        Run("mouse 1 -2;press right;release right");
        Assert.Equal("Component Name", Title);
        Run("mouse 6 -6;press right;release right");
        Assert.Equal("Turn right", Title);
        // (10, -10) is the turn button. One click sets the part's z rotation to 270.
        Run("mouse 10 -10;press left;release left");
        Assert.Equal(270f, Assert.Single(All<TurnComponent>()).transform.rotation.eulerAngles.z);
        // (11, -10) is the sell button, which removes the part.
        Run("mouse 11 -10;press left;release left");
        Assert.Empty(All<TurnComponent>());
    }

    [Fact]
    public void PaletteButtonGrowsUnderPointerUnlessDragging()
    {
        Run(Play + ";wait 2;mouse 2 -9");
        Assert.Equal(1.4f, Find("Palette 2").transform.localScale.x);
        // Dragging from button 3 over button 4 leaves both at normal size.
        Run("mouse 3 -9;press left;mouse 4 -9");
        Assert.Equal(1f, Find("Palette 2").transform.localScale.x);
        Assert.Equal(1f, Find("Palette 4").transform.localScale.x);
    }

    [Fact]
    public void TurnRightSendsPulseDownWithItsPower()
    {
        DataBlock turned = Assert.Single(ThroughPart(0, 60));
        Assert.Equal(new Vector3(0, -1, 0), turned.direction);
        // Power goes in at 60 and comes out between 50 and 60, so passing a part costs up to ten.
        Assert.InRange(turned.power, 50, 60);
    }

    [Fact]
    public void TurnLeftSendsPulseUp()
    {
        Assert.Equal(new Vector3(0, 1, 0), Assert.Single(ThroughPart(1, 60)).direction);
    }

    [Fact]
    public void SplitterSendsThreePulsesAheadLeftAndRight()
    {
        DataBlock[] split = ThroughPart(2, 90);
        Assert.Equal(new[] { -1f, 0f, 1f }, split.Select(b => b.direction.y).OrderBy(y => y));
        // All three pulses keep 50 to 60 of the 90 rather than sharing it.
        Assert.All(split, b => Assert.InRange(b.power, 50, 60));
    }

    [Fact]
    public void AmplifierAddsFiftyCappedAtHundred()
    {
        DataBlock amplified = Assert.Single(ThroughPart(3, 70));
        Assert.Equal(new Vector3(1, 0, 0), amplified.direction);
        // Power 70 plus 50 gives 120, capped at 100, less the passing loss, which lands in 95 to
        // 100.
        Assert.InRange(amplified.power, 95, 100);
    }

    [Fact]
    public void SwitcherSendsPulseOnInItsOwnChannel()
    {
        DataBlock switched = Assert.Single(ThroughPart(5, 90));
        Assert.Equal(1, switched.channel);
        Assert.InRange(switched.power, 50, 60);
        Assert.Equal(new Color32(0, 255, 0, 255), (Color32)Find("Switcher(Clone)").transform.GetChild(0).GetComponent<SpriteRenderer>().color);
    }

    [Fact]
    public void PartHitAgainstItsDirectionSwallowsPulse()
    {
        Run(Play + ";wait 2");
        Place(0, 6, -6);
        Run("wait 0.1");
        // The pulse is fired leftward into the right-facing part, against its direction.
        DataBlock block = Fire(60, 7, -6, new Vector2(-1, 0));
        Run("wait 0.1");
        Assert.False(block.gameObject.activeSelf);
        Assert.DoesNotContain(All<DataBlock>(), b => b.transform.position.y < -3);
    }
}
