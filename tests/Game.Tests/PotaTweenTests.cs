/*
 * Tests the tween component against the engine host's simulated clock. Each test builds a target
 * object and sets up a tween through its chained setters. It then either steps the tween by hand
 * with UpdateAll or plays it and advances time with RunFor or Frames, and checks the property the
 * tween drives. The fade test reaches TweenAlphaBehaviour's private showCallback by reflection.
 * The pause test changes the global Time.timeScale and sets it back to 1 at its end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PotaTweenTests : EngineTest
{
    [Fact]
    public void TweenAlphaBehaviourFadesTheSpriteInAndOut()
    {
        GameObject sprite = new GameObject("Glow");
        SpriteRenderer renderer = sprite.AddComponent<SpriteRenderer>();
        // Alpha starts at zero, so the later checks can only pass if Show raised it.
        renderer.color = new Color(1, 1, 1, 0);
        TweenAlphaBehaviour fade = sprite.AddComponent<TweenAlphaBehaviour>();
        int shown = 0;
        // showCallback is private and is read through the base class's Get helper. The counter
        // shows that the callback fires once when the fade comes in and not again when it goes
        // out.
        Get<UnityEngine.Events.UnityEvent>(fade, "showCallback").AddListener(() => shown++);

        fade.Show();
        EngineHost.RunFor(0.5f);
        // A band rather than an exact value, so the check does not depend on the easing shape,
        // only on the fade being partway through.
        Assert.InRange(renderer.color.a, 0.3f, 0.7f);
        EngineHost.RunFor(1f);
        // After 1.5 s in total the fade is expected to be over, with alpha at 1 to three decimals.
        Assert.Equal(1f, renderer.color.a, 3);
        Assert.Equal(1, shown);

        fade.Hide();
        EngineHost.RunFor(1.5f);
        Assert.Equal(0f, renderer.color.a, 3);
        // Hiding must not raise showCallback, so the count is still 1.
        Assert.Equal(1, shown);
    }

    [Fact]
    public void EveryEquationStartsAtFromAndEndsAtTo()
    {
        PotaTween tween = PotaTween.Create(new GameObject("Value"));
        // One tween is reused for every equation, so SetFloat and SetEaseEquation must set it up
        // again each time round.
        foreach (Ease.Equation equation in Enum.GetValues(typeof(Ease.Equation)))
        {
            tween.SetFloat(2, 5).SetEaseEquation(equation);
            tween.UpdateAll(0);
            // Progress 0 must give From (2) and progress 1 must give To (5) to four decimals,
            // whatever each curve does between them.
            Assert.Equal(2f, tween.Float.Value, 4);
            tween.UpdateAll(1);
            Assert.Equal(5f, tween.Float.Value, 4);
        }
    }

    [Fact]
    public void CreateGivesTheSameTweenForTheSameId()
    {
        GameObject target = new GameObject("Target");

        // Create returns the cached tween for a target and id pair, and a different id (here a
        // tween type id) gives a separate instance.
        Assert.Same(PotaTween.Create(target, 3), PotaTween.Create(target, 3));
        Assert.NotSame(PotaTween.Create(target, 3), PotaTween.Create(target, PotaTween.TweenTypeID.TWEEN_ROTATE));
    }

    [Fact]
    public void DelayHoldsThenCallbacksFireOnceAndReverseReturnsToFrom()
    {
        GameObject target = new GameObject("Mover");
        PotaTween tween = PotaTween.Create(target);
        List<string> calls = new List<string>();
        // A delay of 0.5 and a duration of 1 put the motion between 0.5 s and 1.5 s after Play.
        tween.SetPosition(Vector3.zero, new Vector3(4, 0, 0)).SetDuration(1).SetDelay(0.5f);
        tween.AddFinishCallback(go => calls.Add("finish"));
        tween.TimedCallback(() => calls.Add("timed"), 0.5f);
        tween.onComplete.AddListener(t => calls.Add("complete"));

        // The callback passed to Play is expected last, after the timed callback, the finish
        // callbacks and onComplete.
        tween.Play(() => calls.Add("play"));
        EngineHost.RunFor(0.4f);
        Assert.True(tween.IsPlaying);
        // At 0.4 s the tween is still in its delay: it counts as playing but has not moved the
        // target.
        Assert.Equal(Vector3.zero, target.transform.position);

        EngineHost.RunFor(2f);
        Assert.Equal(new Vector3(4, 0, 0), target.transform.position);
        // The expected order is: the timed callback at 0.5, then finish, then onComplete, then
        // Play's own callback.
        Assert.Equal(new[] { "timed", "finish", "complete", "play" }, calls);
        Assert.False(tween.IsPlaying);

        // Timed callbacks are removed before reversing, and Reverse is given no callback. The
        // reverse run therefore adds only finish and complete, and the target returns to From.
        tween.RemoveAllTimedCallbacks();
        tween.Reverse();
        EngineHost.RunFor(2f);
        Assert.Equal(Vector3.zero, target.transform.position);
        Assert.Equal(new[] { "timed", "finish", "complete", "play", "finish", "complete" }, calls);
    }

    [Fact]
    public void YoyoGoesBackAndForthWithoutFinishing()
    {
        GameObject target = new GameObject("Pulse");
        PotaTween tween = PotaTween.Create(target);
        int finished = 0;
        // YOYO runs 1 s out from scale 1 to 2, then 1 s back, and repeats.
        tween.SetScale(Vector3.one, Vector3.one * 2).SetDuration(1).SetLoop(LoopType.YOYO);
        tween.AddFinishCallback(go => finished++);

        tween.Play();
        // 60 frames of 1/60 s is one second, so the scale should be at its peak of 2 to one
        // decimal. Another 60 frames bring it back to 1.
        EngineHost.Frames(60, 1f / 60f);
        Assert.Equal(2f, target.transform.localScale.x, 1);
        EngineHost.Frames(60, 1f / 60f);
        Assert.Equal(1f, target.transform.localScale.x, 1);

        Assert.True(tween.IsPlaying);
        // A yoyo never reaches an end, so it keeps playing and no finish callback runs.
        Assert.Equal(0, finished);
    }

    [Fact]
    public void UnscaledTweenRunsWhileTheGameIsPaused()
    {
        PotaTween scaled = PotaTween.Create(new GameObject("Scaled")).SetFloat(0, 1).SetDuration(1);
        PotaTween unscaled = PotaTween.Create(new GameObject("Unscaled")).SetFloat(0, 1).SetDuration(1);
        unscaled.UseUnscaledDeltaTime = true;
        // With timeScale 0, scaled delta time stays zero. Only the tween flagged with
        // UseUnscaledDeltaTime can advance during the 2 s.
        Time.timeScale = 0;

        scaled.Play();
        unscaled.Play();
        EngineHost.RunFor(2f);

        Assert.Equal(0f, scaled.Float.Value, 3);
        Assert.Equal(1f, unscaled.Float.Value, 3);
        // Set back so later tests run at normal speed.
        Time.timeScale = 1;
    }
}
