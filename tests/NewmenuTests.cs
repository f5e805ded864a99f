/*
 * Checks the newmenu component that Scenes.BuildSif builds along with main. It covers the start
 * state, product recognition through the object tracker, menu navigation, languages, the
 * procedures driven by the steps table, step animation, exit and a mode with no entry. The
 * constructor starts the object tracker before the first Host.Frame, so the start test shows that
 * the first frame stops it. Handlers are called directly, or through Tap when a Theory row names
 * them. Each procedure is the set of steps whose mod matches. Each step carries its texts in five
 * languages and optional objects to show or hide.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using static Scene;

public class NewmenuTests
{
    readonly newmenu n;
    readonly main m;

    public NewmenuTests()
    {
        m = Scenes.BuildSif(out n);
        TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
        Host.Frame();
    }

    /// <summary>
    /// Tracking tells whether the object tracker is running. Recognition tests use it to see
    /// whether scanning is on.
    /// </summary>
    static bool Tracking => TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive;

    /// <summary>
    /// Tap runs a public newmenu handler named by a test row. A wrong name makes GetMethod return
    /// null and the Invoke throw.
    /// </summary>
    void Tap(string handler) => typeof(newmenu).GetMethod(handler).Invoke(n, null);

    [Fact]
    public void StartTurnsTheModelHalfTransparentHidesStepObjectsAndStopsTheTracker()
    {
        Assert.False(Tracking);
        // At start every part's materials are half transparent, with alpha 0.5.
        Assert.All(Scenes.SifParts, p => Assert.All(R("sif413sub/" + p).materials, mat => Assert.Equal(0.5f, mat.color.a)));
        // Every step object that a step has is hidden at start, apart from the alarm step's onhl,
        // which starts shown.
        Assert.All(n.steps, s => Assert.All(new[] { s.ohl, s.ohl2, s.ohl3, s.ohl4, s.ovm, s.ovh, s.oar }.Where(o => o != null), o => Assert.False(o.activeSelf)));
        Assert.True(n.steps.First(s => s.hl == "alarm").onhl.activeSelf);
    }

    [Fact]
    public void RecognisingTheProductOpensItsMenuAndBackOrMainMenuCancels()
    {
        // Recognizing starts the tracker and shows the scan prompt. Back and main menu each stop
        // the tracker and hide the prompt.
        n.recognizeproductmenubutton();
        Assert.True(Tracking && Shown("pleasescantargettext") && !Shown("menulevel0"));
        n.backmenubutton();
        Assert.False(Tracking || Shown("pleasescantargettext"));

        n.recognizeproductmenubutton();
        n.mainmenubutton();
        Assert.False(Tracking || Shown("pleasescantargettext"));

        // A target already in view opens nothing until recognition is asked for. Once it is asked
        // for, within 50 ms of frames the prompt goes away and the product menu and name appear.
        CameraView.Targets.Add(Scenes.ProductTarget);
        Frames(50);
        Assert.False(Shown("menulevel1"));
        n.recognizeproductmenubutton();
        Frames(50);
        Assert.False(Shown("pleasescantargettext"));
        Assert.True(Shown("menulevel1") && Shown("productname"));
    }

    [Theory]
    [InlineData("englishmenubutton", 0)]
    [InlineData("spanishmenubutton", 1)]
    [InlineData("frenchmenubutton", 2)]
    [InlineData("chinesemenubutton", 3)]
    [InlineData("germanmenubutton", 4)]
    public void LanguagesRelabelEveryTextAndTheStep(string button, int language)
    {
        n.canisters2menubutton();
        n.languagemenubutton();
        Assert.True(Shown("menulevel0_0"));
        // German is tapped first so that each row, English included, checks a switch away from
        // another language.
        Tap("germanmenubutton");
        Tap(button);
        Assert.True(Shown("menulevel0") && !Shown("menulevel0_0"));
        // The row's index picks the matching translation field: 0 English, 1 Spanish, 2 French, 3
        // Chinese, 4 German.
        Func<newmenu.transl, string> pick = new Func<newmenu.transl, string>[] { t => t.txt, t => t.txt_s, t => t.txt_f, t => t.txt_cn, t => t.txt_gr }[language];
        // Each translation's object is found by its English text as the object name, and it must
        // show the chosen language's text.
        Assert.Equal(n.transls.Select(pick), n.transls.Select(t => O(t.txt).GetComponent<Text>().text));
        Assert.False(Shown("menulevel1_2"));
        // The Recycling Canisters procedure opened before the language change now shows its second
        // step in the chosen language.
        n.stepforward();
        newmenu.step second = n.steps.Where(s => s.mod == "Recycling Canisters").ElementAt(1);
        Assert.Equal(new[] { second.inf, second.inf_s, second.inf_f, second.inf_cn, second.inf_gr }[language], n.infos.text);
    }

    [Fact]
    public void MenusOpenAndCloseAsTheirCommentsSay()
    {
        n.mainmenubutton();
        Assert.True(Shown("menulevel0"));
        n.recognizeproductmenubutton();
        CameraView.Targets.Add(Scenes.ProductTarget);
        Frames(50);
        n.quickstartmenubutton();
        Assert.True(Shown("menulevel1_0") && !Shown("menulevel1"));
        n.backmenubutton();
        Assert.True(Shown("menulevel1") && !Shown("menulevel1_0"));
        n.changechargermenubutton();
        Assert.True(Shown("menulevel1_1") && !Shown("menulevel1"));
        // Main menu acts as a toggle here. The first press closes the charger list and the back
        // button, and the second brings back the product menu with its back button.
        n.mainmenubutton();
        Assert.False(Shown("menulevel1_1") || Shown("backmenu"));
        n.mainmenubutton();
        Assert.True(Shown("menulevel1") && Shown("backmenu"));
        n.recyclingmenubutton();
        Assert.True(Shown("menulevel1_2") && !Shown("menulevel1"));
        n.backmenubutton();
        // PointerExit after going back hides the product menu.
        n.PointerExit();
        Assert.False(Shown("menulevel1"));
        n.bluepalletsmenubutton();
        // Home stops the tracker, hides the bottom bar and product name, shows the first menu, and
        // hides the hands of the blue pallet procedure just opened.
        n.homemenubutton();
        Assert.False(Tracking || Shown("bottombar") || Shown("productname"));
        Assert.True(Shown("menulevel0"));
        Assert.All(n.steps.Where(s => s.mod == "Change Charger Bpals").Select(s => s.ovh).Where(o => o != null), o => Assert.False(o.activeSelf));
    }

    /// <summary>
    /// The columns are: the handler that starts a procedure, the mod value that selects its steps,
    /// and how many steps it has. The count is checked against the table first, so a changed table
    /// fails before the run.
    /// </summary>
    [Theory]
    [InlineData("emergencystopmenubutton", "Emergency", 6)]
    [InlineData("runningmodemenubutton", "Quick Start", 6)]
    [InlineData("stopmodemenubutton", "Quick Start#2", 1)]
    [InlineData("resetmodemenubutton", "Quick Start#3", 3)]
    [InlineData("bluepalletsmenubutton", "Change Charger Bpals", 4)]
    [InlineData("canistersmenubutton", "Change Charger Canister", 4)]
    [InlineData("coversmenubutton", "Change Charger Covers", 4)]
    [InlineData("packsmenubutton", "Change Charger Pack", 2)]
    [InlineData("whilepalletsmenubutton", "Change Charger Wpals", 2)]
    [InlineData("palletofpacksmenubutton", "Recycling Packs", 3)]
    [InlineData("packofcanistersmenubutton", "Recycling Pack Of Canisters", 1)]
    [InlineData("palletwithcanistermenubutton", "Recycling Pallet With Canisters", 1)]
    [InlineData("canisters2menubutton", "Recycling Canisters", 6)]
    public void ProceduresStepThroughTheirEntries(string button, string mod, int total)
    {
        newmenu.step[] run = n.steps.Where(s => s.mod == mod).ToArray();
        Assert.Equal(total, run.Length);
        Tap(button);
        Assert.True(Shown("bottombar"));
        // On each step k: the label reads "Step k+1/total"; the back button shows only after the
        // first step and the forward button only before the last; all of that step's objects are
        // shown; and the previous step's vm and ar objects are hidden unless the current step uses
        // them too.
        for (int k = 0; k < total; k++)
        {
            Assert.Equal($"Step {k + 1}/{total}", n.stepinfos.text);
            Assert.Equal(run[k].inf, n.infos.text);
            Assert.Equal(k > 0, Shown("stepbackwardbutton"));
            Assert.Equal(k < total - 1, Shown("stepforwardbutton"));
            Assert.All(new[] { run[k].ohl, run[k].ovm, run[k].ovh, run[k].oar }.Where(o => o != null), o => Assert.True(o.activeSelf));
            if (k > 0)
                Assert.All(new[] { run[k - 1].ovm, run[k - 1].oar }.Where(o => o != null && o != run[k].ovm && o != run[k].oar), o => Assert.False(o.activeSelf));
            n.stepforward();
        }
        Assert.Equal($"Step {total}/{total}", n.stepinfos.text);
        // Clicking back total times from the last step stops at step 1.
        for (int k = 0; k < total; k++)
            n.stepbackward();
        Assert.Equal($"Step 1/{total}", n.stepinfos.text);
    }

    [Fact]
    public void CurrentStepBlinksItsPartsAndAnimatesItsHand()
    {
        n.emergencystopmenubutton();
        n.stepforward();
        n.stepforward();
        // The hand of the emergency step with rotatex- is sampled. It must play GrabStickUp and
        // Idle and be turned about x.
        GameObject hand = n.steps.First(s => s.ha2 == "rotatex-").ovh;
        string[] triggers = Seen(1100, () => Trigger(hand.name));
        Assert.Contains("GrabStickUp", triggers);
        Assert.Contains("Idle", triggers);
        Assert.NotEqual(0f, hand.transform.eulerAngles.x);
        n.stepforward();
        GameObject alarm = n.steps.First(s => s.hl == "alarm").onhl;
        // The next step's alarm blinks: over 1100 ms it is seen both hidden and shown.
        Assert.Equal(new[] { "False", "True" }, Seen(1100, () => alarm.activeSelf.ToString()).OrderBy(s => s));
        // Home ends the step: its hidden hand no longer turns or plays.
        n.stepbackward();
        n.homemenubutton();
        // A single distinct value of trigger and angle means nothing changed over the 1100 ms.
        Assert.Single(Seen(1100, () => Trigger(hand.name) + " " + hand.transform.eulerAngles.x));
    }

    [Fact]
    public void ExitQuitsTheApplication()
    {
        bool quit = false;
        // The handler is removed before asserting so it doesn't stay attached to
        // Application.quitting for later tests.
        Action stop = () => quit = true;
        Application.quitting += stop;
        n.exitmenubutton();
        Application.quitting -= stop;
        Assert.True(quit);
    }

    [Fact]
    public void AModeWithNoEntryShowsTheUnknownText()
    {
        // The private setsteps is called with a mode that has no entry, step 1 and a total of 2.
        // It shows the unknown text and still writes the step label from those numbers.
        typeof(newmenu).GetMethod("setsteps", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(n, new object[] { "Nothing", 1u, 2u });
        Assert.Equal("??? unknow ???", n.infos.text);
        Assert.Equal("Step 1/2", n.stepinfos.text);
    }

    [Fact]
    public void EveryLanguageGivesTheSameInstruction()
    {
        foreach (newmenu.step s in n.steps)
        {
            string[] all = { s.inf, s.inf_f, s.inf_s, s.inf_cn, s.inf_gr };
            // The charger numbers in brackets are the same in every language.
            Func<string, string> chargers = t => string.Concat(t.Substring(Math.Max(0, t.IndexOfAny(new[] { '(', '（' }))).Where(c => t.IndexOfAny(new[] { '(', '（' }) >= 0 && char.IsDigit(c)));
            Assert.All(all.Where(t => t.Length > 0), t => Assert.Equal(chargers(s.inf), chargers(t)));
            // Steps that share the same English text must share all five texts too.
            foreach (newmenu.step same in n.steps.Where(o => o.inf == s.inf))
                Assert.Equal(all, new[] { same.inf, same.inf_f, same.inf_s, same.inf_cn, same.inf_gr });
        }
    }
}
