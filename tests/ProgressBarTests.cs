/*
 * Checks ProgressRadialBehaviour and ProgressValue. It covers clamping of Value to 0..100, the
 * fill moving over real time toward its target, the attached label, and the complete event firing
 * once. Bar resets Host, puts a new bar on an object, sets the private attached text by reflection
 * and runs one frame. The assembly attribute stops xUnit from running test classes at once, since
 * they all drive the one Host.
 */
using System.Threading;
using ProgressBar;
using ProgressBar.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgressBarTests
{
    static ProgressRadialBehaviour Bar(out Image fill, out Text label)
    {
        Host.Reset();
        GameObject go = new GameObject("Progress");
        ProgressRadialBehaviour bar = go.AddComponent<ProgressRadialBehaviour>();
        fill = go.GetComponent<Image>();
        label = new GameObject("label").AddComponent<Text>();
        // m_AttachedText is private, so the label is set by reflection. If it is renamed, GetField
        // returns null and SetValue throws.
        typeof(ProgressRadialBehaviour).GetField("m_AttachedText", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(bar, label);
        Host.Frame();
        return bar;
    }

    [Fact]
    public void FillMovesTowardTheClampedTargetAndCompletesOnce()
    {
        ProgressRadialBehaviour bar = Bar(out Image fill, out Text label);
        bar.ProgressSpeed = 2f;
        bar.TriggerOnComplete = true;
        int completed = 0;
        OnCompleteEvent ev = (OnCompleteEvent)typeof(ProgressRadialBehaviour).GetField("OnCompleteMethods", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(bar);
        ev.AddListener(() => completed++);

        // 130 is clamped to 100 as soon as it is set. The fill only moves toward it over time.
        bar.Value = 130;
        Assert.Equal(100, bar.Value);
        Host.Frame();
        Thread.Sleep(100);
        Host.Frame();
        // After about 100 ms at speed 2 the fill is partway, between 0.05 and 0.9, and no
        // completion has fired yet.
        Assert.InRange(fill.fillAmount, 0.05f, 0.9f);
        // The label is the fill rounded to a whole percent, so a fill of 0.37 reads "37 %".
        Assert.Equal(Mathf.RoundToInt(fill.fillAmount * 100) + " %", label.text);
        Assert.Equal(0, completed);
        // Up to twenty waits of 50 ms each, stopping as soon as the fill reaches 1.
        for (int i = 0; i < 20 && fill.fillAmount < 1f; i++)
        {
            Thread.Sleep(50);
            Host.Frame();
        }
        Assert.Equal(1f, fill.fillAmount);
        Assert.Equal("100 %", label.text);
        // The completion is counted on the frame after the fill is full, and only once.
        Host.Frame();
        Assert.Equal(1, completed);

        // -5 clamps to 0, and after 100 ms the fill has only partly fallen back from 1.
        bar.Value = -5;
        Assert.Equal(0, bar.Value);
        Thread.Sleep(100);
        Host.Frame();
        Assert.InRange(fill.fillAmount, 0.1f, 0.95f);
    }

    [Fact]
    public void IncrementAndDecrementClamp()
    {
        ProgressRadialBehaviour bar = Bar(out _, out _);
        bar.Value = 46;
        // 46 + 80 = 126 clamps to 100 and counts as done. Then 100 - 30 = 70, and 70 - 500 clamps
        // to 0.
        bar.IncrementValue(80);
        Assert.Equal(100, bar.Value);
        Assert.True(bar.isDone);
        bar.DecrementValue(30);
        Assert.Equal(70, bar.Value);
        bar.DecrementValue(500);
        Assert.Equal(0, bar.Value);
    }

    [Fact]
    public void ProgressValueGivesNormalizedAndPercent()
    {
        // 30 of 120 is 0.25, or 25 %.
        ProgressValue v = new ProgressValue(30, 120);
        Assert.Equal(0.25f, v.Normalized);
        Assert.Equal(25f, v.PercentAsFloat);
        // 119.9 of 120 is about 99.92 %, and PercentAsInt gives 99, so it drops the fraction
        // rather than rounding up.
        v.Set(119.9f);
        Assert.Equal(99f, v.PercentAsInt);
    }
}
