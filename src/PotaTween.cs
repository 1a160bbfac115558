using System;
using System.Collections.Generic;
using System.Linq;
using Ease;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's tween component. A GameObject can hold several, told apart by id; Create gives the
/// one with the id asked for. Each frame while it plays it moves its object's position, rotation
/// and scale, fades the color or alpha of its sprite, UI graphic or material, and runs a bare
/// float from From to To, which callers read through Float.Value in their update callback.
/// Properties are set with the Set methods, dropped with Clear, and played with Play or Reverse.
/// </summary>
public class PotaTween : MonoBehaviour
{
    /// <summary>
    /// Tween ids passed to Create. The values are kept apart from the int ids the game uses.
    /// </summary>
    public enum TweenTypeID
    {
        TWEEN_SPRITE_ALPHA = 1000,
        TWEEN_HIDE_SPRITE_ALPHA = 1001,
        TWEEN_ROTATE = 1002
    }

    private const float DefaultDuration = 1f;

    private class TimedEntry
    {
        public Action Callback;
        public float Time;
        public bool Fired;
    }

    [SerializeField]
    private int id;

    /// <summary>
    /// Invoked with this tween each time a play finishes (looping tweens never finish).
    /// </summary>
    public UnityEvent<PotaTween> onComplete = new UnityEvent<PotaTween>();

    public PTTVector3 Position = new PTTVector3();
    public PTTVector3 Rotation = new PTTVector3();
    public PTTVector3 Scale = new PTTVector3();
    public PTTColor Color = new PTTColor();
    public PTTFloat Alpha = new PTTFloat(0f, 1f, 1f);
    /// <summary>
    /// Always tweened, from 0 to 1 unless SetFloat says otherwise.
    /// </summary>
    public PTTFloat Float = new PTTFloat(0f, 1f, 0f);

    [SerializeField]
    private float duration = DefaultDuration;
    [SerializeField]
    private float delay;
    [SerializeField]
    private LoopType loop = LoopType.NONE;
    [SerializeField]
    private Equation easeEquation = Equation.Linear;
    [SerializeField]
    private AnimationCurve curve;
    [SerializeField]
    private bool persistOnDisable;
    [SerializeField]
    private bool useUnscaledDeltaTime;

    private Action updateCallback;
    private Action playCallback;
    private readonly List<Action<GameObject>> finishCallbacks = new List<Action<GameObject>>();
    private readonly List<TimedEntry> timedCallbacks = new List<TimedEntry>();

    private bool playing;
    private bool reversed;
    private bool basesCaptured;
    private float delayLeft;
    // Time played in the current cycle (0 to duration), and in the whole play, after the delay.
    private float cycleTime;
    private float playTime;
    // Goes up each time a play starts or stops, so a frame can tell that a callback restarted or
    // stopped the tween.
    private int run;

    public bool IsPlaying { get { return playing; } }

    /// <summary>
    /// When false (the default), disabling the object stops the tween where it is, without
    /// callbacks. When true, the tween stays in play and carries on once the object is active
    /// again.
    /// </summary>
    public bool PersistOnDisable
    {
        get { return persistOnDisable; }
        set { persistOnDisable = value; }
    }

    /// <summary>
    /// When true the tween advances by Time.unscaledDeltaTime, so it runs while the game is paused.
    /// </summary>
    public bool UseUnscaledDeltaTime
    {
        get { return useUnscaledDeltaTime; }
        set { useUnscaledDeltaTime = value; }
    }

    public float Duration
    {
        get { return duration; }
        set { duration = value; }
    }

    /// <summary>
    /// Gives target's tween with this id, adding it to target the first time.
    /// </summary>
    public static PotaTween Create(GameObject target, int id = 0)
    {
        if (target == null)
        {
            return null;
        }
        foreach (PotaTween tween in target.GetComponents<PotaTween>())
        {
            if (tween.id == id)
            {
                return tween;
            }
        }
        PotaTween created = target.AddComponent<PotaTween>();
        created.id = id;
        return created;
    }

    public static PotaTween Create(GameObject target, TweenTypeID id)
    {
        return Create(target, (int)id);
    }

    public static PotaTween Create(GameObject target, Tween.Type id)
    {
        return Create(target, (int)id);
    }

    public static PotaTween Create(GameObject target, PotaTweenType id)
    {
        return Create(target, (int)id);
    }

    private void Awake()
    {
        // Alpha starts at the sprite's or graphic's alpha, so SetAlpha(Alpha.Value, ...) fades
        // from where it is. Materials are not read here, since reading one makes a copy of it.
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        Graphic graphic = GetComponent<Graphic>();
        if (sprite != null || graphic != null)
        {
            Color.Value = sprite != null ? sprite.color : graphic.color;
            Alpha.Value = Color.Value.a;
        }
    }

    private void Update()
    {
        if (!playing)
        {
            return;
        }
        Step(UseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime);
    }

    private void OnDisable()
    {
        if (!PersistOnDisable)
        {
            Stop();
        }
    }

    #region Settings

    public PotaTween SetPosition(Vector3 from, Vector3 to, bool isLocal = false, bool isRelative = false)
    {
        Position.Set(from, to, isLocal, isRelative);
        basesCaptured = false;
        return this;
    }

    public PotaTween SetPosition(TweenAxis axis, float from, float to, bool isLocal = false, bool isRelative = false)
    {
        Position.Set(axis, from, to, isLocal, isRelative);
        basesCaptured = false;
        return this;
    }

    /// <summary>
    /// Tweens the euler angles, so a turn of 360 degrees or more goes all the way round.
    /// </summary>
    public PotaTween SetRotation(Vector3 from, Vector3 to, bool isLocal = false, bool isRelative = false)
    {
        Rotation.Set(from, to, isLocal, isRelative);
        basesCaptured = false;
        return this;
    }

    public PotaTween SetRotation(TweenAxis axis, float from, float to, bool isLocal = false, bool isRelative = false)
    {
        Rotation.Set(axis, from, to, isLocal, isRelative);
        basesCaptured = false;
        return this;
    }

    /// <summary>
    /// Tweens the local scale.
    /// </summary>
    public PotaTween SetScale(Vector3 from, Vector3 to, bool isRelative = false)
    {
        Scale.Set(from, to, true, isRelative);
        basesCaptured = false;
        return this;
    }

    /// <summary>
    /// Tweens the color of the object's SpriteRenderer or UI Graphic, or else the material
    /// property of its Renderer (its main color when property is empty).
    /// </summary>
    public PotaTween SetColor(UnityEngine.Color from, UnityEngine.Color to, string property = null)
    {
        Color.From = from;
        Color.To = to;
        Color.Property = property;
        Color.Enabled = true;
        return this;
    }

    /// <summary>
    /// Like SetColor, but only the alpha changes.
    /// </summary>
    public PotaTween SetAlpha(float from, float to, string property = null)
    {
        Alpha.From = from;
        Alpha.To = to;
        Alpha.Property = property;
        Alpha.Enabled = true;
        return this;
    }

    public PotaTween SetFloat(float from, float to)
    {
        Float.From = from;
        Float.To = to;
        Float.Enabled = true;
        return this;
    }

    public PotaTween SetDuration(float duration)
    {
        this.duration = duration;
        return this;
    }

    /// <summary>
    /// Seconds to wait after Play or Reverse before the tween moves. Properties keep their values
    /// while waiting.
    /// </summary>
    public PotaTween SetDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public PotaTween SetLoop(LoopType loop)
    {
        this.loop = loop;
        return this;
    }

    public PotaTween SetEaseEquation(Equation equation)
    {
        easeEquation = equation;
        return this;
    }

    /// <summary>
    /// Eases with this curve instead of the equation; a null curve goes back to the equation.
    /// </summary>
    public PotaTween SetCurve(AnimationCurve curve)
    {
        this.curve = curve;
        return this;
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Sets the callback run on every frame of play, after the properties are updated. It replaces
    /// the previous one.
    /// </summary>
    public PotaTween UpdateCallback(Action callback)
    {
        updateCallback = callback;
        return this;
    }

    /// <summary>
    /// Adds a callback run with this tween's GameObject each time a play finishes. Passing null
    /// removes every finish callback added so far.
    /// </summary>
    public PotaTween AddFinishCallback(Action<GameObject> callback)
    {
        if (callback == null)
        {
            finishCallbacks.Clear();
        }
        else
        {
            finishCallbacks.Add(callback);
        }
        return this;
    }

    /// <summary>
    /// Runs callback once in each play, when the time played (after the delay) reaches time. A
    /// time past the duration is never reached.
    /// </summary>
    public PotaTween TimedCallback(Action callback, float time)
    {
        if (callback != null)
        {
            timedCallbacks.Add(new TimedEntry { Callback = callback, Time = time });
        }
        return this;
    }

    public PotaTween RemoveAllTimedCallbacks()
    {
        timedCallbacks.Clear();
        return this;
    }

    #endregion

    #region Control

    /// <summary>
    /// Plays from the start values to the end values, restarting if it is already playing.
    /// </summary>
    public PotaTween Play()
    {
        return Play(null);
    }

    /// <summary>
    /// Plays, and runs callback once when this play finishes. The callback is dropped if the tween
    /// is stopped, cleared or played again before then.
    /// </summary>
    public PotaTween Play(Action callback)
    {
        Begin(false, callback);
        return this;
    }

    /// <summary>
    /// Plays backwards in time, from the end values to the start values.
    /// </summary>
    public PotaTween Reverse()
    {
        Begin(true, null);
        return this;
    }

    /// <summary>
    /// Stops where it is. No callback runs.
    /// </summary>
    public PotaTween Stop()
    {
        if (playing)
        {
            run++;
        }
        playing = false;
        playCallback = null;
        return this;
    }

    /// <summary>
    /// Stops and puts every property back to its start value.
    /// </summary>
    public PotaTween Reset()
    {
        Stop();
        cycleTime = 0f;
        playTime = 0f;
        UpdateAll(0f, false);
        return this;
    }

    /// <summary>
    /// Stops and drops every property, the timing, the ease and the callbacks (update, finish,
    /// timed and play callbacks). onComplete listeners, PersistOnDisable and UseUnscaledDeltaTime
    /// are kept. The Value fields keep their last values.
    /// </summary>
    public PotaTween Clear()
    {
        Stop();
        Position.Enabled = false;
        Rotation.Enabled = false;
        Scale.Enabled = false;
        Color.Enabled = false;
        Alpha.Enabled = false;
        Float.From = 0f;
        Float.To = 1f;
        Float.Enabled = false;
        basesCaptured = false;

        duration = DefaultDuration;
        delay = 0f;
        loop = LoopType.NONE;
        easeEquation = Equation.Linear;
        curve = null;

        updateCallback = null;
        finishCallbacks.Clear();
        timedCallbacks.Clear();
        return this;
    }

    /// <summary>
    /// Sets every property to where the tween is at linear progress t (0 = start values, 1 = end
    /// values), through the ease, and runs the update callback. It does not play or stop.
    /// </summary>
    public void UpdateAll(float t)
    {
        UpdateAll(t, true);
    }

    #endregion

    private void Begin(bool backwards, Action callback)
    {
        run++;
        playing = true;
        reversed = backwards;
        playCallback = callback;
        delayLeft = delay;
        cycleTime = 0f;
        playTime = 0f;
        CaptureBases();
        foreach (TimedEntry entry in timedCallbacks)
        {
            entry.Fired = false;
        }
    }

    private void CaptureBases()
    {
        Position.Base = Position.IsLocal ? transform.localPosition : transform.position;
        Rotation.Base = Rotation.IsLocal ? transform.localEulerAngles : transform.eulerAngles;
        Scale.Base = transform.localScale;
        basesCaptured = true;
    }

    /// <summary>
    /// Advances the play by dt seconds: waits out the delay, updates the properties, then runs the
    /// update callback, any timed callbacks that are due and, at the end, the finish callbacks.
    /// </summary>
    private void Step(float dt)
    {
        int thisRun = run;

        if (delayLeft > 0f)
        {
            delayLeft -= dt;
            if (delayLeft > 0f)
            {
                return;
            }
            dt = -delayLeft;
            delayLeft = 0f;
        }

        playTime += dt;
        cycleTime += dt;
        bool finished = false;

        if (duration <= 0f)
        {
            cycleTime = 0f;
            finished = loop == LoopType.NONE;
            if (!finished && loop == LoopType.YOYO)
            {
                reversed = !reversed;
            }
        }
        else if (cycleTime >= duration)
        {
            if (loop == LoopType.NONE)
            {
                cycleTime = duration;
                finished = true;
            }
            else
            {
                int cycles = (int)(cycleTime / duration);
                cycleTime -= cycles * duration;
                if (loop == LoopType.YOYO && cycles % 2 == 1)
                {
                    reversed = !reversed;
                }
            }
        }

        float progress = duration <= 0f ? 1f : cycleTime / duration;
        UpdateAll(reversed ? 1f - progress : progress, true);
        if (run != thisRun)
        {
            return;
        }

        FireTimedCallbacks(finished ? duration : playTime);
        if (run != thisRun || !finished)
        {
            return;
        }

        Finish();
    }

    private void FireTimedCallbacks(float time)
    {
        if (timedCallbacks.Count == 0)
        {
            return;
        }
        int thisRun = run;
        foreach (TimedEntry entry in timedCallbacks.OrderBy(e => e.Time).ToList())
        {
            if (entry.Fired || entry.Time > time)
            {
                continue;
            }
            entry.Fired = true;
            entry.Callback();
            if (run != thisRun)
            {
                return;
            }
        }
    }

    private void Finish()
    {
        playing = false;
        run++;
        Action callback = playCallback;
        playCallback = null;
        List<Action<GameObject>> finishList = new List<Action<GameObject>>(finishCallbacks);

        foreach (Action<GameObject> finish in finishList)
        {
            finish(gameObject);
        }
        if (onComplete != null)
        {
            onComplete.Invoke(this);
        }
        if (callback != null)
        {
            callback();
        }
    }

    private void UpdateAll(float t, bool runUpdateCallback)
    {
        if (!basesCaptured)
        {
            CaptureBases();
        }

        float e = curve != null && curve.length > 0 ? curve.Evaluate(t) : easeEquation.Evaluate(t);

        Float.Value = Float.From + (Float.To - Float.From) * e;

        if (Position.Enabled)
        {
            if (Position.IsLocal)
            {
                Position.Value = Position.Evaluate(e, transform.localPosition);
                transform.localPosition = Position.Value;
            }
            else
            {
                Position.Value = Position.Evaluate(e, transform.position);
                transform.position = Position.Value;
            }
        }

        if (Rotation.Enabled)
        {
            Rotation.Value = Rotation.Evaluate(e, Rotation.Base);
            if (Rotation.IsLocal)
            {
                transform.localRotation = Quaternion.Euler(Rotation.Value);
            }
            else
            {
                transform.rotation = Quaternion.Euler(Rotation.Value);
            }
        }

        if (Scale.Enabled)
        {
            Scale.Value = Scale.Evaluate(e, transform.localScale);
            transform.localScale = Scale.Value;
        }

        if (Color.Enabled || Alpha.Enabled)
        {
            UpdateColor(e);
        }

        if (runUpdateCallback && updateCallback != null)
        {
            updateCallback();
        }
    }

    private void UpdateColor(float e)
    {
        UnityEngine.Color color;
        if (!TryReadColor(out color))
        {
            color = UnityEngine.Color.white;
        }
        string property = null;

        if (Color.Enabled)
        {
            color = Lerp(Color.From, Color.To, e);
            Color.Value = color;
            property = Color.Property;
        }
        if (Alpha.Enabled)
        {
            Alpha.Value = Alpha.From + (Alpha.To - Alpha.From) * e;
            color.a = Alpha.Value;
            if (!Color.Enabled)
            {
                property = Alpha.Property;
            }
        }

        WriteColor(color, property);
    }

    private static UnityEngine.Color Lerp(UnityEngine.Color a, UnityEngine.Color b, float t)
    {
        return new UnityEngine.Color(
            a.r + (b.r - a.r) * t,
            a.g + (b.g - a.g) * t,
            a.b + (b.b - a.b) * t,
            a.a + (b.a - a.a) * t);
    }

    /// <summary>
    /// Reads the color a color or alpha tween changes: the object's SpriteRenderer or UI Graphic
    /// color, else its Renderer's material color, else the first SpriteRenderer or Graphic among
    /// its children.
    /// </summary>
    private bool TryReadColor(out UnityEngine.Color color)
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            color = sprite.color;
            return true;
        }
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null)
        {
            color = graphic.color;
            return true;
        }
        Renderer meshRenderer = GetComponent<Renderer>();
        if (meshRenderer != null)
        {
            string property = Color.Enabled ? Color.Property : Alpha.Property;
            color = string.IsNullOrEmpty(property) ? meshRenderer.material.color : meshRenderer.material.GetColor(property);
            return true;
        }
        SpriteRenderer childSprite = GetComponentInChildren<SpriteRenderer>();
        if (childSprite != null)
        {
            color = childSprite.color;
            return true;
        }
        Graphic childGraphic = GetComponentInChildren<Graphic>();
        if (childGraphic != null)
        {
            color = childGraphic.color;
            return true;
        }
        color = UnityEngine.Color.white;
        return false;
    }

    /// <summary>
    /// Writes the color where TryReadColor reads it. With nothing on the object itself, every
    /// SpriteRenderer and Graphic among the children takes it.
    /// </summary>
    private void WriteColor(UnityEngine.Color color, string property)
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = color;
            return;
        }
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null)
        {
            graphic.color = color;
            return;
        }
        Renderer meshRenderer = GetComponent<Renderer>();
        if (meshRenderer != null)
        {
            if (string.IsNullOrEmpty(property))
            {
                meshRenderer.material.color = color;
            }
            else
            {
                meshRenderer.material.SetColor(property, color);
            }
            return;
        }
        foreach (SpriteRenderer childSprite in GetComponentsInChildren<SpriteRenderer>())
        {
            childSprite.color = color;
        }
        foreach (Graphic childGraphic in GetComponentsInChildren<Graphic>())
        {
            childGraphic.color = color;
        }
    }
}
