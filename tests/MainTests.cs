/*
 * Checks the main component of the SIF scene that Scenes.BuildSif builds: the mode toggles, the
 * three guides, the charger lists and guides, part highlighting and colour restore, step
 * animations, VuMark reading and the device-list button. The handlers are called directly, or by
 * reflection on their public names. Results are read back through Scene's helpers, which look up
 * objects by name or path. Checks on animation or blinking sample a value over about 1100 ms of
 * frames and compare the distinct values seen. No single frame is expected to show a given state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;
using static Scene;

public class MainTests
{
    readonly main m;

    /// <summary>
    /// xUnit builds this class once per test, so each test starts from a newly built scene that has
    /// already run one Host.Frame.
    /// </summary>
    public MainTests()
    {
        m = Scenes.BuildSif(out _);
        Host.Frame();
    }

    [Fact]
    public void ModeChoiceKeepsTogglesExclusiveAndShowsTheModel()
    {
        // The two mode toggles exclude each other in both directions: switching either one on
        // switches the other off.
        m.realmode.isOn = true;
        Assert.False(m.demomode.isOn);
        m.demomode.isOn = true;
        Assert.False(m.realmode.isOn);
        // Validating the password hides its dialog, and validating the mode then hides the mode
        // dialog and shows the sif413 model.
        m.OnValidatePassword();
        Assert.False(Shown("getpassword"));
        m.OnValidateMode();
        Assert.False(Shown("getmode"));
        Assert.True(Shown("sif413"));
    }

    /// <summary>
    /// Each row gives the open and close handler names, the panel, its step label and the step
    /// count. The handlers are found by name, so renaming one leaves GetMethod null and the Invoke
    /// throws.
    /// </summary>
    [Theory]
    [InlineData("OnClick1", "OnClickClose1", "quickstartmenu", "qsmenulabel", 8)]
    [InlineData("OnClick2", "OnClickClose2", "ecyclemenu", "ecmenulabel", 6)]
    [InlineData("OnClick3", "OnClickClose3", "recymenu", "recymenulabel", 15)]
    public void GuidesStepWithinTheirBounds(string open, string close, string panel, string label, int total)
    {
        typeof(main).GetMethod(open).Invoke(m, null);
        Assert.True(Shown(panel));
        Assert.False(Shown("menu"));
        Assert.Equal("1/" + total, Text(label));
        // Stepping back from step 1 stays on step 1.
        m.OnClickQSBackward();
        Assert.Equal("1/" + total, Text(label));
        // Two clicks past the end must still leave the label on the last step. With 8 steps, ten
        // clicks give "8/8".
        for (int i = 0; i < total + 2; i++)
            m.OnClickQSForward();
        Assert.Equal(total + "/" + total, Text(label));
        // Exactly total - 1 clicks back from the last step land on step 1 again.
        for (int i = 1; i < total; i++)
            m.OnClickQSBackward();
        Assert.Equal("1/" + total, Text(label));
        typeof(main).GetMethod(close).Invoke(m, null);
        Assert.False(Shown(panel));
        Assert.True(Shown("menu"));
        Assert.False(Shown("sif413"));
    }

    /// <summary>
    /// A snapshot of every part's colours is taken before the guide opens. Step 1 turns the power
    /// switch green and shows arrow1 and hand1. Step 2 gives the power switch back its own colours
    /// and turns brplc green. Closing the guide must restore every snapshot.
    /// </summary>
    [Fact]
    public void QuickStartShowsTheStepAndRestoresColoursOnClose()
    {
        string[] parts = Scenes.SifParts;
        // Colours joins all of a part's materials, so parts with several materials are compared
        // whole.
        string[] before = parts.Select(p => Colours("sif413sub/" + p)).ToArray();
        m.OnClick1();
        Assert.True(Shown("arrow1") && Shown("hand1"));
        Assert.False(Shown("backward"));
        Assert.All(R("sif413sub/powerswitch").materials, mat => Assert.Equal(Green, mat.color));
        m.OnClickQSForward();
        Assert.False(Shown("arrow1"));
        Assert.True(Shown("arrow2") && Shown("hand2") && Shown("backward"));
        Assert.Equal(before[Array.IndexOf(parts, "powerswitch")], Colours("sif413sub/powerswitch"));
        Assert.All(R("sif413sub/brplc").materials, mat => Assert.Equal(Green, mat.color));
        // Six more clicks, from i = 2 to 7, move from step 2 to step 8, where the forward button
        // is hidden.
        for (int i = 2; i < 8; i++)
            m.OnClickQSForward();
        Assert.False(Shown("forward"));
        Assert.True(Shown("arrow8") && Shown("hand8"));
        m.OnClickClose1();
        Assert.Equal(before, parts.Select(p => Colours("sif413sub/" + p)).ToArray());
    }

    [Fact]
    public void RealModeHidesEveryPartButTheHighlight()
    {
        // In real mode only the highlighted part keeps an enabled renderer.
        m.realmode.isOn = true;
        m.OnValidateMode();
        m.OnClick2();
        Assert.True(R("sif413sub/emergency").enabled);
        Assert.All(Scenes.SifParts.Where(p => p != "emergency"), p => Assert.False(R("sif413sub/" + p).enabled));
        // A part hidden in one step comes back when the next step highlights it.
        m.OnClickClose2();
        // The blue pallet charger is hidden on the guide's first step and shown once stepping
        // forward highlights it.
        m.OnClickChangeCharger();
        m.OnClickBluePalletCharger();
        Assert.False(R("sif413sub/bluepalletrcharger").enabled);
        m.OnClickBluepalletchargerForward();
        Assert.True(R("sif413sub/bluepalletrcharger").enabled);
    }

    [Fact]
    public void ChargerListsGoRoundAndBack()
    {
        // The three charger lists go round from 1 to 2 to 3 and back to 1. Back from list 1
        // returns to the main menu.
        m.OnClickChangeCharger();
        Assert.True(Shown("chargermenu1") && !Shown("menu"));
        m.OnClickChangeChargerMore();
        Assert.True(Shown("chargermenu2") && !Shown("chargermenu1"));
        m.OnClickChangeCharger2More();
        Assert.True(Shown("chargermenu3") && !Shown("chargermenu2"));
        m.OnClickChangeCharger3More();
        Assert.True(Shown("chargermenu1") && !Shown("chargermenu3"));
        m.OnClickChangeChargerBack();
        Assert.True(Shown("menu") && !Shown("chargermenu1"));
    }

    /// <summary>
    /// The columns are: the open-handler suffix, the step suffix used for Forward and Backward, the
    /// close suffix (spelled as each method name is), the name prefix of the panel and buttons, the
    /// step count, and the part that must be green on step 1. A null part skips that check.
    /// </summary>
    [Theory]
    [InlineData("CanisterCharger", "Canistercharger", "Canistercharger", "canister", 4, "nut1")]
    [InlineData("BluePalletCharger", "Bluepalletcharger", "Bluepalletcharger", "bluepallet", 4, null)]
    [InlineData("SquareCharger", "Squarecharger", "squarecharger", "square", 4, "squareclamp1")]
    [InlineData("RoundCharger", "Roundcharger", "roundcharger", "round", 4, "roundclamp1")]
    [InlineData("PackCharger", "Packcharger", "Packcharger", "pack", 2, "pack")]
    [InlineData("WhiteCharger", "Whitecharger", "Whitecharger", "white", 2, "white")]
    public void ChargerGuidesOpenStepAndClose(string open, string step, string close, string name, int total, string part)
    {
        m.OnClickChangeCharger();
        typeof(main).GetMethod("OnClick" + open).Invoke(m, null);
        // For the "canister" row this gives "canisterchargermenu" and "canisterchargermenulabel".
        string panel = name + "chargermenu", label = panel + "label";
        Assert.True(Shown(panel) && Shown("sif413"));
        Assert.Equal("1/" + total, Text(label));
        Assert.False(Shown("backward" + name));
        if (part != null)
            Assert.Equal(Green, R("sif413sub/" + part).material.color);
        // One click past the end must leave the label at total.
        for (int i = 0; i < total + 1; i++)
            typeof(main).GetMethod("OnClick" + step + "Forward").Invoke(m, null);
        Assert.Equal(total + "/" + total, Text(label));
        Assert.False(Shown("forward" + name));
        // One step back from the end shows the forward button again. With 2 steps the label reads
        // "1/2".
        typeof(main).GetMethod("OnClick" + step + "Backward").Invoke(m, null);
        Assert.Equal(total - 1 + "/" + total, Text(label));
        Assert.True(Shown("forward" + name));
        typeof(main).GetMethod("OnClick" + close + "Close").Invoke(m, null);
        Assert.False(Shown(panel) || Shown("sif413"));
        Assert.True(Shown("chargermenu1"));
    }

    [Fact]
    public void StepAnimationBlinksTurnsAndPulses()
    {
        m.OnClick1();
        m.OnClickQSForward();
        // Entries that start with a space have an empty trigger and are dropped. The rest must be
        // exactly these two: while hand2 plays OK, brplc is hidden, and while it is Idle, brplc is
        // shown.
        Assert.Equal(new[] { "Idle True", "OK False" }, Seen(1100, () => Trigger("hand2") + " " + R("sif413sub/brplc").enabled).Where(s => !s.StartsWith(" ")).OrderBy(s => s));
        m.OnClickClose1();
        m.OnClick2();
        m.OnClickQSForward();
        // On guide 2, step 2, the emergency part's emission must be seen red while the hand plays
        // OK and black while it is Idle.
        string[] pulses = Seen(1100, () => Trigger("hand1_2") + " " + R("sif413sub/emergency").materials[0].GetColor("_EmissionColor"));
        Assert.Contains("OK " + new Color(1, 0, 0), pulses);
        Assert.Contains("Idle " + new Color(0, 0, 0), pulses);
        m.OnClickClose2();
        m.OnClick3();
        // After about 100 ms of frames on guide 3, the pack must have turned about y.
        Frames(100);
        Assert.NotEqual(0f, m.pack.transform.eulerAngles.y);
        m.OnClickClose3();
        m.OnClickChangeCharger();
        // On the canister guide, hand7_1 plays OK and turns within 100 ms of frames.
        m.OnClickCanisterCharger();
        Frames(100);
        Assert.Equal("OK", Trigger("hand7_1"));
        Assert.NotEqual(0f, m.hand7_1.transform.eulerAngles.y);
    }

    [Fact]
    public void LastQuickStartStepRestoresTheStopButtonsOwnSavedColour()
    {
        // hmistop follows parts with two materials, so a wrong flat index gives another part's colour.
        string saved = Colours("sif413sub/hmistop");
        // Seven forward clicks reach step 8, where hmistop is highlighted green.
        m.OnClick1();
        for (int i = 1; i < 8; i++)
            m.OnClickQSForward();
        Assert.Equal(Green, R("sif413sub/hmistop").material.color);
        // Within 1100 ms of frames, hmistop must show again the colours saved before the guide
        // opened.
        Frames(1100);
        Assert.Equal(saved, Colours("sif413sub/hmistop"));
    }

    [Fact]
    public void VuMarkInViewIsReadAsSifAndThreeDigits()
    {
        // The tracker is started so that the VuMark in the camera view is read on the next
        // Host.Frame.
        TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
        CameraView.VuMarks.Add("SIF042");
        Host.Frame();
        Assert.Equal("SIF042", m.vumark.InstanceId.StringValue);
        Assert.Equal(42, Field<int>(m, "sif"));
        // An id that doesn't have the SIF-and-three-digits form leaves the last number read, 42,
        // in place.
        CameraView.VuMarks[0] = "ABC123";
        Host.Frame();
        Assert.Equal(42, Field<int>(m, "sif"));
    }

    [Fact]
    public void CheckArcoreOpensTheDeviceList()
    {
        // Console.Out is captured so the address the handler opens can be read. The finally block
        // puts the old writer back even if the handler throws, so later output isn't lost.
        TextWriter was = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            m.OnClickCheckArcore();
        }
        finally
        {
            Console.SetOut(was);
        }
        // The captured output must contain the ARCore supported-devices page.
        Assert.Contains("https://developers.google.com/ar/discover/supported-devices", output.ToString());
    }
}
