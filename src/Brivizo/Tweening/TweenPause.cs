namespace Brivizo.Tweening;

#region Using Statements
using System;
using Brivizo.Easing;
#endregion

/// <summary>
/// Implementation of a pausing tween. You can use it
/// to do any periodic tasks (such as check for events)
/// inside a timeline and trigger an event when the tween ends.
/// </summary>
public class TweenPause : ITween
{
    #region Public Constructors

    /// <summary>
    /// Instantiates an pausing tween. Provide the exact <c>seconds</c> to
    /// wait and, optionally, the <c>manager</c> of the tween.
    /// </summary>
    public TweenPause(double duration, ITweenManager manager = null)
        : this(TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * (duration))), manager)
    {
    }

    /// <summary>
    /// Instantiates an pausing tween. Provide the exact <c>duration</c> to
    /// wait and, optionally, the <c>manager</c> of the tween.
    /// </summary>
    public TweenPause(TimeSpan duration, ITweenManager manager = null)
    {
        this.duration = duration;
        this.manager = manager;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Defines how long the pause will lasts.
    /// </summary>
    public TweenPause Duration(double seconds)
    {
        // Converts seconds to ticks at 10,000,000 ticks per second, so 1.5 gives 15,000,000 ticks.
        // The cast drops any fraction of a tick.
        return Duration(TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * (seconds))));
    }

    /// <summary>
    /// Defines how long the pause will lasts.
    /// </summary>
    public TweenPause Duration(TimeSpan time)
    {
        duration = time;

        return this;
    }

    /// <summary>
    /// Ticks the tween <c>elapsedSeconds</c>. This method runs automatically
    /// by its manager.
    /// </summary>
    [Obsolete("Use Tick(TimeSpan)")]
    public bool Tick(double elapsedSeconds)
    {
        return Tick(TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * (elapsedSeconds))));
    }

    /// <summary>
    /// Ticks the tween <see cref="TimeSpan"/>. This method runs automatically
    /// by its manager.
    /// </summary>
    public bool Tick(TimeSpan elapsedTime)
    {
        // Kept so Resume can hand its manager the time this tween had reached when it was paused.
        lastTime = elapsedTime;

        // Start callbacks run on the first tick after Start resets the flag, so each run of the
        // tween fires them once.
        if (!started)
        {
            started = true;
            start?.Invoke();
        }

        // Time past the delay; it stays zero or negative while the delay has not yet run out.
        var afterDelay = elapsedTime - delay;

        // Progress is the time past the delay over the duration, clamped to 0..1 (a zero
        // duration gives 1), as BaseTween computes it.
        progress = duration <= TimeSpan.Zero ? 1 : Calc.Clamp(afterDelay.Divide(duration), 0, 1d);

        // The pause ends once the elapsed time reaches the delay plus the duration. With a 1 s
        // delay and a 2 s duration, a tick at 3 s or later ends it.
        var done = elapsedTime >= duration + delay;
        var first = done && state != TweenState.Stopped;

        if (done)
        {
            state = TweenState.Stopped;
        }

        if (first)
        {
            // Finish callbacks run only on the first tick that reaches the end, as BaseTween's do.
            finish?.Invoke();
        }

        return done;
    }

    /// <summary>
    /// Registers a delegate that runs when the tween ends.
    /// </summary>
    public TweenPause OnFinish(Action callback)
    {
        // Callbacks are added, not replaced, so each registration runs in the order it was added.
        finish += callback;

        return this;
    }

    /// <summary>
    /// Registers a delegate that runs once when the tween starts.
    /// </summary>
    public TweenPause OnStart(Action callback)
    {
        start += callback;

        return this;
    }

    /// <summary>
    /// Puts the tweem under the control of the specified tween manager.
    /// Tweens without a custom manager runs under <see cref="Tween.RealTime"/>.
    /// </summary>
    public TweenPause ManagedBy(ITweenManager manager)
    {
        this.manager = manager;

        return this;
    }

    /// <summary>
    /// Runs the tween. 
    /// </summary>
    public TweenPause Start()
    {
        // Lets a tween that has already run be started again with its start callbacks and elapsed
        // time reset.
        started = false;
        lastTime = TimeSpan.Zero;

        (manager ?? Tween.RealTime).Add(this);
        state = TweenState.Playing;

        return this;
    }

    /// <summary>
    /// Stops and removes the tween from its <see cref="ITweenManager"/>
    /// at the moment. TWeens are destroyed when finishes, so if you want
    /// to continue and re-use the tween please pause it.
    /// </summary>
    public virtual void Cancel()
    {
        (manager ?? Tween.RealTime).Remove(this);

        state = TweenState.Stopped;
    }

    /// <summary>
    /// Pauses the tween and removes it from its manager. 
    /// </summary>
    public virtual void Pause()
    {
        (manager ?? Tween.RealTime).Remove(this);

        state = TweenState.Paused;
    }

    /// <summary>
    /// Resumes the paused tween in the moment that was paused.
    /// </summary>
    public virtual void Resume()
    {
        (manager ?? Tween.RealTime).Resume(this, lastTime);

        state = TweenState.Playing;
    }

    /// <summary>
    /// Ticks the tween until it ends, runs <see cref="OnFinish"/>
    /// delegates and removes it from its manager.
    /// </summary>
    public virtual void Finish()
    {
        // Ticking to the delay plus the duration always meets the end condition, so the finish
        // callbacks run before the tween leaves its manager.
        Tick(duration + delay);
        (manager ?? Tween.RealTime).Remove(this);

        state = TweenState.Stopped;
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Start time of the tween.
    /// </summary>
    public TimeSpan StartTime { get; set; }

    /// <summary>
    /// Defined tween manager of this tween.
    /// </summary>
    public ITweenManager Manager { get { return manager; } }
    #endregion

    #region Explicit Interfaces
    ITween ITween.Duration(double seconds)
    {
        // Goes through the TimeSpan overload so that both overloads set the duration in the same
        // way.
        return ((ITween)this).Duration(TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * (seconds))));
    }

    ITween ITween.Duration(TimeSpan time)
    {
        return Duration(time);
    }

    /// <summary>
    /// A pause has no values to ease, so the formula is ignored.
    /// </summary>
    ITween ITween.Ease(IEasing formula)
    {
        return this;
    }

    ITween ITween.Delay(double seconds)
    {
        return ((ITween)this).Delay(TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * (seconds))));
    }

    ITween ITween.Delay(TimeSpan time)
    {
        // The delay can only be set through the ITween interface. It moves the end of the pause
        // later by the same amount.
        delay = time;

        return this;
    }

    IBaseTween IBaseTween.OnFinish(Action callback)
    {
        return OnFinish(callback);
    }

    IBaseTween IBaseTween.OnStart(Action callback)
    {
        return OnStart(callback);
    }

    IBaseTween IBaseTween.ManagedBy(ITweenManager manager)
    {
        return ManagedBy(manager);
    }

    IBaseTween IBaseTween.Start()
    {
        // Start resets the run state first; the zero tick then fires the start callbacks and sets
        // the progress at once, as BaseTween.Start does.
        Start();
        Tick(TimeSpan.Zero);
        return this;
    }
    #endregion

    #region Public Properties (Explicit)
    /// <summary>
    /// Gets the state of the tween.
    /// </summary>
    public TweenState State
    {
        get { return state; }
    }

    /// <summary>
    /// Current progress of the tween.
    /// </summary>
    public double Progress
    {
        get { return progress; }
    }
    #endregion

    #region Private Fields
    TimeSpan duration;
    TimeSpan delay;
    protected bool started;
    event Action finish;
    event Action start;
    ITweenManager manager;
    TimeSpan lastTime;
    TweenState state;
    double progress;

    #endregion
}
