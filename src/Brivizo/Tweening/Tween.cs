using System;
using System.Collections.Generic;
using Brivizo.Easing;
using Brivizo.Tweening.Tweenable;

namespace Brivizo.Tweening
{
    /// <summary>
    /// A tween represents an operation over a certain duration.
    /// </summary>
    public class Tween : IBaseTween
    {
        /// <summary>
        /// The <see cref="ITweenManager"/> to use when updating game time tweens.
        /// Use this manager to synchronize tweening with in-game time (e.g. slow motion effects).
        /// Updated with the GameTime.
        /// </summary>
        public static readonly ITweenManager GameTime = new TweenManager();

        /// <summary>
        /// The <see cref="ITweenManager"/> to use when updating real time tweens.
        /// Use this manager when you want the tween to ignore slow motion effects.
        /// Updated with the RealTime.
        /// </summary>
        public static readonly ITweenManager RealTime = new TweenManager();
        private readonly ITweenable source;
        private ITween current;
        protected bool started = false;
        private TimeSpan delay;
        private ITweenManager manager;
        private TimeSpan defaultDuration;
        private IEasing defaultEase;

        private TweenManager thisManager;
        private readonly List<IBaseTween> tweens;
        private TimeSpan lastTime = TimeSpan.Zero;

        /// <summary>
        /// GameTime is updated before RealTime within a frame, so game-time tweens advance first.
        /// Each clock is passed separately, so slowing game time leaves real-time tweens
        /// unaffected.
        /// </summary>
        public static void Update(TimeSpan gameTime, TimeSpan realTime)
        {
            GameTime.Update(gameTime);
            RealTime.Update(realTime);
        }

        /// <summary>
        /// Starts a parallel operation.
        /// </summary>
        public static TweenSequence Parallel(params IBaseTween[] tweens)
        {
            // A null manager is passed on to the group. Which manager it then uses is decided by
            // TweenParallel.
            return Parallel(null, tweens);
        }

        /// <summary>
        /// Starts a parallel operation, running on the supplied time manager.
        /// </summary>
        public static TweenSequence Parallel(ITweenManager manager, params IBaseTween[] tweens)
        {
            // Items are added in argument order. An empty argument list gives an empty group.
            var t = new TweenParallel(manager);
            foreach (var item in tweens)
                t.Add(item);
            return t;
        }

        /// <summary>
        /// Starts a sequential operation. Every subsequent operation will be offset by the amount of time it takes for all previous operations to complete.
        /// </summary>
        public static TweenSequence Sequence(params IBaseTween[] tweens)
        {
            return Sequence(null, tweens);
        }

        /// <summary>
        /// Starts a sequential operation, running on the supplied time manager. Every subsequent operation will be offset by the amount of time it takes for all previous operations to complete.
        /// </summary>
        public static TweenSequence Sequence(ITweenManager manager, params IBaseTween[] tweens)
        {
            // Order matters here: each item starts after all earlier items have completed.
            var t = new TweenSequence(manager);
            foreach (var item in tweens)
                t.Add(item);
            return t;
        }

        /// <summary>
        /// Starts a pause for the specified amount of time.
        /// </summary>
        public static TweenPause Pause(TimeSpan duration, ITweenManager manager = null)
        {
            // TotalSeconds is passed on as a double, so a TimeSpan pause loses no precision in
            // this conversion.
            return Pause(duration.TotalSeconds, manager);
        }

        /// <summary>
        /// Starts a pause for the specified amount of time.
        /// </summary>
        public static TweenPause Pause(double seconds, ITweenManager manager = null)
        {
            return new TweenPause(seconds, manager);
        }

        /// <summary>
        /// Waits until the supplied condition is met (callback returns true).
        /// </summary>
        public static TweenWaitUntil WaitUntil(Func<ITween, bool> callback, ITweenManager manager = null)
        {
            return new TweenWaitUntil(callback, manager);
        }

        /// <summary>
        /// Tweens a double value.
        /// </summary>
        public static TweenDouble Double(ITweenManager manager = null)
        {
            return new TweenDouble(manager);
        }

        /// <summary>
        /// Tweens a generic value. This tween must specify callbacks for how to set a value, and how to interpolate between values.
        /// If you only need to animate a discrete value (i.e. not interpolate between values), use <see cref="Set{T}(Action{T}, T, ITweenManager)"/> instead.
        /// </summary>
        public static Tween<T> Generic<T>(Action<T> set, Func<T, T, double, T> lerp, ITweenManager manager = null)
        {
            return new Tween<T>(set, lerp, manager);
        }

        /// <summary>
        /// Tweens a generic value. This tween must specify callbacks for how to get/set a value, and how to interpolate between values.
        /// If you only need to animate a discrete value (i.e. not interpolate between values), use <see cref="Set{T}(Action{T}, T, ITweenManager)"/> instead.
        /// </summary>
        public static Tween<T> Generic<T>(Func<T> get, Action<T> set, Func<T, T, double, T> lerp, ITweenManager manager = null)
        {
            return new Tween<T>(get, set, lerp, manager);
        }

        /// <summary>
        /// Tweens a generic value where the value does not interpolate between from and to; discrete value.
        /// </summary>
        public static Tween<T> Set<T>(Action<T> set, T value, ITweenManager manager = null)
        {
            // Both get and lerp return the captured value whatever alpha is, so the target
            // receives the same value throughout the tween.
            return new Tween<T>(() => value, set, (f, t, alpha) => value, manager);
        }

        /// <summary>
        /// Tweens a generic value where the value does not interpolate between from and to; discrete value.
        /// </summary>
        public static Tween<T> Set<T>(Action valueSetter, ITweenManager manager = null)
        {
            // The setter ignores its argument, and the value passed around is always default(T). T
            // only fixes the tween's type; the action runs each time a value would be set.
            return new Tween<T>(() => default(T), v => valueSetter(), (f, t, alpha) => default(T), manager);
        }

        /// <summary>
        /// Creates a tween targeting a value from the specified object.
        /// Deprecated: Use tweenable.Tween() instead.
        /// </summary>
        public static Tween Target(ITweenable tweenable, ITweenManager manager = null)
        {
            // The deprecated helpers below all go through tweenable.Tween(manager), so each call
            // creates a separate Tween holding a single operation.
            return tweenable.Tween(manager);
        }

        /// <summary>
        /// Sets the position of the specified object instantly.
        /// Deprecated: Use tweenable.SetPos() instead.
        /// </summary>
        public static Tween SetPos(ITweenable tweenable, Vector2 pos, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetPos(pos);
            return t;
        }

        /// <summary>
        /// Sets the position of the specified object instantly.
        /// Deprecated: Use tweenable.SetPos() instead.
        /// </summary>
        public static Tween SetPos(ITweenable tweenable, double x, double y, ITweenManager manager = null)
        {
            return SetPos(tweenable, new Vector2(x, y), manager);
        }

        /// <summary>
        /// Sets the position of the specified object instantly.
        /// Deprecated: Use tweenable.SetPos() instead.
        /// </summary>
        public static Tween SetPos(ITweenable tweenable, Vector3 pos, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetPos(pos);
            return t;
        }

        /// <summary>
        /// Sets the position of the specified object instantly.
        /// Deprecated: Use tweenable.SetPos() instead.
        /// </summary>
        public static Tween SetPos(ITweenable tweenable, double x, double y, double z, ITweenManager manager = null)
        {
            return SetPos(tweenable, new Vector3(x, y, z), manager);
        }

        /// <summary>
        /// Sets the X position of the specified object instantly.
        /// Deprecated: Use tweenable.SetX() instead.
        /// </summary>
        public static Tween SetX(ITweenable tweenable, double x, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetX(x);
            return t;
        }

        /// <summary>
        /// Sets the Y position of the specified object instantly.
        /// Deprecated: Use tweenable.SetY() instead.
        /// </summary>
        public static Tween SetY(ITweenable tweenable, double y, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetY(y);
            return t;
        }

        /// <summary>
        /// Sets the Z position of the specified object instantly.
        /// Deprecated: Use tweenable.SetZ() instead.
        /// </summary>
        public static Tween SetZ(ITweenable tweenable, double z, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetZ(z);
            return t;
        }

        /// <summary>
        /// Sets the scale of the specified object instantly.
        /// Deprecated: Use tweenable.SetScale() instead.
        /// </summary>
        public static Tween SetScale(ITweenable tweenable, Vector2 scale, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetScale(scale);
            return t;
        }

        /// <summary>
        /// Sets the scale of the specified object instantly.
        /// Deprecated: Use tweenable.SetScale() instead.
        /// </summary>
        public static Tween SetScale(ITweenable tweenable, Vector3 scale, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetScale(scale);
            return t;
        }

        /// <summary>
        /// Sets the scale of the specified object instantly.
        /// Deprecated: Use tweenable.SetScale() instead.
        /// </summary>
        public static Tween SetScale(ITweenable tweenable, double x, double y, ITweenManager manager = null)
        {
            return SetScale(tweenable, new Vector2(x, y), manager);
        }

        /// <summary>
        /// Sets the scale of the specified object instantly.
        /// Deprecated: Use tweenable.SetScale() instead.
        /// </summary>
        public static Tween SetScale(ITweenable tweenable, double x, double y, double z, ITweenManager manager = null)
        {
            return SetScale(tweenable, new Vector3(x, y, z), manager);
        }

        /// <summary>
        /// Sets the scale of the specified object instantly.
        /// Deprecated: Use tweenable.SetScale() instead.
        /// </summary>
        public static Tween SetScale(ITweenableScale3D tweenable, double scale, ITweenManager manager = null)
        {
            // The cast makes overload resolution pick the ITweenable/Vector3 overload rather than
            // this method. A single scale value is copied to all three axes.
            return SetScale((ITweenable)tweenable, new Vector3(scale, scale, scale), manager);
        }

        /// <summary>
        /// Sets the scale x of the specified object instantly.
        /// Deprecated: Use tweenable.SetScaleX() instead.
        /// </summary>
        public static Tween SetScaleX(ITweenable tweenable, double x, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetScaleX(x);
            return t;
        }

        /// <summary>
        /// Sets the scale y of the specified object instantly.
        /// Deprecated: Use tweenable.SetScaleY() instead.
        /// </summary>
        public static Tween SetScaleY(ITweenable tweenable, double y, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetScaleY(y);
            return t;
        }

        /// <summary>
        /// Sets the scale z of the specified object instantly.
        /// Deprecated: Use tweenable.SetScaleZ() instead.
        /// </summary>
        public static Tween SetScaleZ(ITweenable tweenable, double z, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetScaleZ(z);
            return t;
        }

        /// <summary>
        /// Sets the size of the specified object instantly.
        /// Deprecated: Use tweenable.SetSize() instead.
        /// </summary>
        public static Tween SetSize(ITweenable tweenable, SizeF size, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetSize(size);
            return t;
        }

        /// <summary>
        /// Sets the size of the specified object instantly.
        /// Deprecated: Use tweenable.SetSize() instead.
        /// </summary>
        public static Tween SetSize(ITweenable tweenable, double width, double height, ITweenManager manager = null)
        {
            return SetSize(tweenable, new SizeF(width, height), manager);
        }

        /// <summary>
        /// Sets the size of the specified object instantly.
        /// Deprecated: Use tweenable.SetSize() instead.
        /// </summary>
        public static Tween SetSize(ITweenable tweenable, double size, ITweenManager manager = null)
        {
            return SetSize(tweenable, new SizeF(size, size), manager);
        }

        /// <summary>
        /// Sets the width of the specified object instantly.
        /// Deprecated: Use tweenable.SetWidth() instead.
        /// </summary>
        public static Tween SetWidth(ITweenable tweenable, double width, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetWidth(width);
            return t;
        }

        /// <summary>
        /// Sets the height of the specified object instantly.
        /// Deprecated: Use tweenable.SetHeight() instead.
        /// </summary>
        public static Tween SetHeight(ITweenable tweenable, double height, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetHeight(height);
            return t;
        }

        /// <summary>
        /// Sets the rotation of the specified object instantly.
        /// Deprecated: Use tweenable.SetRot() instead.
        /// </summary>
        public static Tween SetRot(ITweenable tweenable, float value, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetRot(value);
            return t;
        }

        /// <summary>
        /// Sets the color of the specified object instantly.
        /// Deprecated: Use tweenable.SetColor() instead.
        /// </summary>
        public static Tween SetColor(ITweenable tweenable, HdrColor color, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetColor(color);
            return t;
        }

        /// <summary>
        /// Sets the opacity of the specified object instantly.
        /// Deprecated: Use tweenable.SetOpacity() instead.
        /// </summary>
        public static Tween SetOpacity(ITweenable tweenable, double opacity, ITweenManager manager = null)
        {
            var t = Target(tweenable, manager);
            t.SetOpacity(opacity);
            return t;
        }

        /// <summary>
        /// Creates a new tween and sets the base tweenable.
        /// </summary>
        /// <param name="manager">The manager to handle this tween. If null, it uses RealTime.</param>
        public Tween(ITweenable source, ITweenManager manager = null)
        {
            this.source = source;
            this.manager = manager;
            // Child tweens are bound to this private manager through FixedManager, so they advance
            // only when Tick forwards time to them.
            thisManager = new TweenManager();
            tweens = new List<IBaseTween>();
        }

        [Obsolete("Use Tick(TimeSpan)")]
        public bool Tick(double elapsedSeconds)
        {
            // This follows the same truncating tick conversion as Duration(double).
            return Tick(TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * elapsedSeconds)));
        }

        /// <summary>
        /// Do not use, internal use only.
        /// </summary>
        public bool Tick(TimeSpan elapsedTime)
        {
            // lastTime is recorded before the delay check, so a Pause during the delay still
            // remembers how far along the tween was; Resume passes this value back to the manager.
            lastTime = elapsedTime;

            // elapsedTime is measured from when this tween started on its manager. Until it
            // reaches the delay nothing runs, no callback fires, and false keeps the tween
            // registered.
            if (elapsedTime < delay) return false;

            //Stated is used to make sure start only gets called once on supplementary sequences/parallels
            if (!started)
            {
                started = true;
                start?.Invoke(this);
            }

            // Children run on a clock that begins when the delay ends. For example, with a 0.5 s
            // delay and 0.8 s elapsed, the children see 0.3 s.
            thisManager.Update(elapsedTime - delay);

            // The tick callback fires on every tick past the delay, including the one that
            // finishes the tween, and it fires before the finish callback.
            tick?.Invoke(this);

            // The tween counts as finished only when the private manager has no tweens left. This
            // is the only completion test, so a tween whose manager still holds any tween keeps
            // running.
            bool tweensFinished = thisManager.Tweens.Count == 0;
            if (tweensFinished)
                state = TweenState.Stopped;

            // The finish callback fires from here when the tween completes by ticking. Finish()
            // raises it directly instead, and Cancel() never raises it.
            if (tweensFinished && finish != null)
                finish(this);

            // Returning true tells the owning manager this tween is done.
            return tweensFinished;
        }

        event Action<Tween> tick;
        event Action<Tween> finish;
        event Action<Tween> start;

        private void SetDefaults(ITween tween)
        {
            tween.Duration(defaultDuration);
            tween.Ease(defaultEase);
        }

        /// <summary>
        /// Sets the position instantly.
        /// </summary>
        public Tween SetPos(Vector2 value)
        {
            // Setting From and To to the same value with a zero duration applies the value on the
            // first update after the delay. If Duration(...) is called afterwards, it overwrites
            // this zero on every tween, and the "instant" set then takes that duration, holding
            // the same value throughout.
            GetPosition()
                .From(value)
                .To(value)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the position instantly.
        /// </summary>
        public Tween SetPos(Vector3 value)
        {
            GetPosition3D()
                .From(value)
                .To(value)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the position instantly.
        /// </summary>
        public Tween SetPos(double x, double y)
        {
            return SetPos(new Vector2(x, y));
        }

        /// <summary>
        /// Sets the position instantly.
        /// </summary>
        public Tween SetPos(double x, double y, double z)
        {
            return SetPos(new Vector3(x, y, z));
        }

        /// <summary>
        /// Sets the X position instantly.
        /// </summary>
        public Tween SetX(double x)
        {
            GetX()
                .From(x)
                .To(x)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the Y position instantly.
        /// </summary>
        public Tween SetY(double y)
        {
            GetY()
                .From(y)
                .To(y)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the Z position instantly.
        /// </summary>
        public Tween SetZ(double z)
        {
            GetZ()
                .From(z)
                .To(z)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// This lookup pattern is repeated for every property. If the current operation is already
        /// a position tween, it is returned. Otherwise an existing position tween in the list is
        /// returned without becoming current. Otherwise a new one is created, given the default
        /// duration and ease, added to the list, and made current. Because of this, each property
        /// has at most one tween per Tween, and the *Current methods act on whichever tween was
        /// last created, which may not be the one just returned.
        /// </summary>
        private PositionTween GetPosition()
        {
            if (!(current is PositionTween))
            {
                // A tween found here is not assigned to current, so a following DurationCurrent,
                // EaseCurrent, DelayCurrent, OnStartCurrent or OnFinishCurrent applies to the
                // previously current operation.
                foreach (var item in tweens)
                    if (item is PositionTween)
                        return (PositionTween)item;

                // The source must implement the matching interface. The check comes before any
                // state changes, so on failure nothing is added and current keeps its previous
                // value.
                if (!(source is ITweenablePosition))
                    throw new InvalidCastException("Could not tween 2D position on ITweenable '" + source + "', does not implement ITweenablePosition");
                current = new PositionTween((ITweenablePosition)source, thisManager)
                {
                    FixedManager = true
                };
                // Defaults are applied only when the tween is created. A Duration or Ease call
                // made later reaches it through the loops in Duration and Ease, while one made
                // before it exists reaches it through these defaults.
                SetDefaults(current);
                tweens.Add(current);
            }
            return (PositionTween)current;
        }

        /// <summary>
        /// This works the same way as GetPosition. 2D and 3D position are separate tween types, so
        /// using both on one Tween creates two tweens that write the same object.
        /// </summary>
        private Position3DTween GetPosition3D()
        {
            if (!(current is Position3DTween))
            {
                foreach (var item in tweens)
                    if (item is Position3DTween)
                        return (Position3DTween)item;

                if (!(source is ITweenablePosition3D))
                    throw new InvalidCastException("Could not tween 3D position on ITweenable '" + source + "', does not implement ITweenablePosition3D");

                current = new Position3DTween((ITweenablePosition3D)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (Position3DTween)current;
        }

        /// <summary>
        /// Sets the position to transition from.
        /// </summary>
        public Tween FromPos(Vector2 value)
        {

            GetPosition().From(value);
            return this;
        }

        /// <summary>
        /// Sets the position to transition from.
        /// </summary>
        public Tween FromPos(Vector3 value)
        {

            GetPosition3D().From(value);
            return this;
        }

        /// <summary>
        /// Sets the position to transition from.
        /// </summary>
        public Tween FromPos(double x, double y)
        {
            return FromPos(new Vector2(x, y));
        }

        /// <summary>
        /// Sets the position to transition from.
        /// </summary>
        public Tween FromPos(double x, double y, double z)
        {
            return FromPos(new Vector3(x, y, z));
        }

        /// <summary>
        /// Sets the position to transition to.
        /// </summary>
        public Tween ToPos(Vector2 value)
        {

            GetPosition().To(value);
            return this;
        }

        /// <summary>
        /// Sets the position to transition to.
        /// </summary>
        public Tween ToPos(Vector3 value)
        {

            GetPosition3D().To(value);
            return this;
        }

        /// <summary>
        /// Sets the position to transition to.
        /// </summary>
        public Tween ToPos(double x, double y)
        {
            return ToPos(new Vector2(x, y));
        }

        /// <summary>
        /// Sets the position to transition to.
        /// </summary>
        public Tween ToPos(double x, double y, double z)
        {
            return ToPos(new Vector3(x, y, z));
        }



        /// <summary>
        /// This works the same way as GetPosition. X, Y and full position are separate tweens, so
        /// they can all be active at once on the same source.
        /// </summary>
        private XTween GetX()
        {
            if (!(current is XTween))
            {
                foreach (var item in tweens)
                    if (item is XTween)
                        return (XTween)item;

                if (!(source is ITweenableXY))
                    throw new InvalidCastException("Could not tween x on ITweenable '" + source + "', does not implement ITweenableXY");
                current = new XTween((ITweenableXY)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (XTween)current;
        }

        /// <summary>
        /// Sets the x position to transition from.
        /// </summary>
        public Tween FromX(double value)
        {

            GetX().From(value);
            return this;
        }

        /// <summary>
        /// Sets the x position to transition to.
        /// </summary>
        public Tween ToX(double value)
        {

            GetX().To(value);
            return this;
        }

        private YTween GetY()
        {
            if (!(current is YTween))
            {
                foreach (var item in tweens)
                    if (item is YTween)
                        return (YTween)item;

                if (!(source is ITweenableXY))
                    throw new InvalidCastException("Could not tween y on ITweenable '" + source + "', does not implement ITweenableXY");
                current = new YTween((ITweenableXY)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (YTween)current;
        }

        /// <summary>
        /// Sets the y position to transition from.
        /// </summary>
        public Tween FromY(double value)
        {

            GetY().From(value);
            return this;
        }

        /// <summary>
        /// Sets the y position to transition to.
        /// </summary>
        public Tween ToY(double value)
        {

            GetY().To(value);
            return this;
        }

        private ZTween GetZ()
        {
            if (!(current is ZTween))
            {
                foreach (var item in tweens)
                    if (item is ZTween)
                        return (ZTween)item;

                if (!(source is ITweenableXYZ))
                    throw new InvalidCastException("Could not tween z on ITweenable '" + source + "', does not implement ITweenableXYZ");
                current = new ZTween((ITweenableXYZ)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (ZTween)current;
        }

        /// <summary>
        /// Sets the z position to transition from.
        /// </summary>
        public Tween FromZ(double value)
        {

            GetZ().From(value);
            return this;
        }

        /// <summary>
        /// Sets the z position to transition to.
        /// </summary>
        public Tween ToZ(double value)
        {

            GetZ().To(value);
            return this;
        }

        /// <summary>
        /// Sets the scale instantly.
        /// </summary>
        public Tween SetScale(Vector2 value)
        {

            GetScale()
                .From(value)
                .To(value)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the scale instantly.
        /// </summary>
        public Tween SetScale(Vector3 value)
        {

            GetScale3D()
                .From(value)
                .To(value)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the scale instantly.
        /// </summary>
        public Tween SetScale(double x, double y)
        {
            return SetScale(new Vector2(x, y));
        }

        /// <summary>
        /// Sets the scale instantly.
        /// </summary>
        public Tween SetScale(double x, double y, double z)
        {
            return SetScale(new Vector3(x, y, z));
        }

        /// <summary>
        /// Sets the scale instantly.
        /// </summary>
        public Tween SetScaleX(double scale)
        {
            GetScaleX()
                .From(scale)
                .To(scale)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the scale instantly.
        /// </summary>
        public Tween SetScaleY(double scale)
        {
            GetScaleY()
                .From(scale)
                .To(scale)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the scale instantly.
        /// </summary>
        public Tween SetScaleZ(double scale)
        {
            GetScaleZ()
                .From(scale)
                .To(scale)
                .Duration(0);
            return this;
        }

        private ScaleTween GetScale()
        {
            if (!(current is ScaleTween))
            {
                foreach (var item in tweens)
                    if (item is ScaleTween)
                        return (ScaleTween)item;

                if (!(source is ITweenableScale))
                    throw new InvalidCastException("Could not tween 2D scale on ITweenable '" + source + "', does not implement ITweenableScale");
                current = new ScaleTween((ITweenableScale)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (ScaleTween)current;
        }

        private Scale3DTween GetScale3D()
        {
            if (!(current is Scale3DTween))
            {
                foreach (var item in tweens)
                    if (item is Scale3DTween)
                        return (Scale3DTween)item;

                if (!(source is ITweenableScale3D))
                    throw new InvalidCastException("Could not tween 3D scale on ITweenable '" + source + "', does not implement ITweenableScale3D");
                current = new Scale3DTween((ITweenableScale3D)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (Scale3DTween)current;
        }

        /// <summary>
        /// Sets the scale to transition from.
        /// </summary>
        public Tween FromScale(Vector2 value)
        {

            GetScale().From(value);
            return this;
        }

        /// <summary>
        /// Sets the scale to transition from.
        /// </summary>
        public Tween FromScale(Vector3 value)
        {

            GetScale3D().From(value);
            return this;
        }

        /// <summary>
        /// Sets the scale to transition from.
        /// </summary>
        public Tween FromScale(double xScale, double yScale)
        {
            return FromScale(new Vector2(xScale, yScale));
        }

        /// <summary>
        /// Sets the scale to transition from.
        /// </summary>
        public Tween FromScale(double xScale, double yScale, double zScale)
        {
            return FromScale(new Vector3(xScale, yScale, zScale));
        }

        /// <summary>
        /// Sets the scale to transition to.
        /// </summary>
        public Tween ToScale(Vector2 value)
        {

            GetScale().To(value);
            return this;
        }

        /// <summary>
        /// Sets the scale to transition to.
        /// </summary>
        public Tween ToScale(Vector3 value)
        {

            GetScale3D().To(value);
            return this;
        }

        /// <summary>
        /// Sets the scale to transition to.
        /// </summary>
        public Tween ToScale(double xScale, double yScale)
        {
            return ToScale(new Vector2(xScale, yScale));
        }

        /// <summary>
        /// Sets the scale to transition to.
        /// </summary>
        public Tween ToScale(double xScale, double yScale, double zScale)
        {
            return ToScale(new Vector3(xScale, yScale, zScale));
        }

        private ScaleXTween GetScaleX()
        {
            if (!(current is ScaleXTween))
            {
                foreach (var item in tweens)
                    if (item is ScaleXTween)
                        return (ScaleXTween)item;

                if (!(source is ITweenableScaleXY))
                    throw new InvalidCastException("Could not tween scale x on ITweenable '" + source + "', does not implement ITweenableScaleXY");
                current = new ScaleXTween((ITweenableScaleXY)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (ScaleXTween)current;
        }

        /// <summary>
        /// Sets the scale x to transition from.
        /// </summary>
        public Tween FromScaleX(double value)
        {

            GetScaleX().From(value);
            return this;
        }

        /// <summary>
        /// Sets the scale x to transition to.
        /// </summary>
        public Tween ToScaleX(double value)
        {

            GetScaleX().To(value);
            return this;
        }

        private ScaleYTween GetScaleY()
        {
            if (!(current is ScaleYTween))
            {
                foreach (var item in tweens)
                    if (item is ScaleYTween)
                        return (ScaleYTween)item;

                if (!(source is ITweenableScaleXY))
                    throw new InvalidCastException("Could not tween scale y on ITweenable '" + source + "', does not implement ITweenableScaleXY");
                current = new ScaleYTween((ITweenableScaleXY)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (ScaleYTween)current;
        }

        /// <summary>
        /// Sets the scale y to transition from.
        /// </summary>
        public Tween FromScaleY(double value)
        {

            GetScaleY().From(value);
            return this;
        }

        /// <summary>
        /// Sets the scale y to transition to.
        /// </summary>
        public Tween ToScaleY(double value)
        {

            GetScaleY().To(value);
            return this;
        }

        private ScaleZTween GetScaleZ()
        {
            if (!(current is ScaleZTween))
            {
                foreach (var item in tweens)
                    if (item is ScaleZTween)
                        return (ScaleZTween)item;

                if (!(source is ITweenableScaleXYZ))
                    throw new InvalidCastException("Could not tween scale z on ITweenable '" + source + "', does not implement ITweenableScaleXYZ");
                current = new ScaleZTween((ITweenableScaleXYZ)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (ScaleZTween)current;
        }

        /// <summary>
        /// Sets the scale z to transition from.
        /// </summary>
        public Tween FromScaleZ(double value)
        {

            GetScaleZ().From(value);
            return this;
        }

        /// <summary>
        /// Sets the scale z to transition to.
        /// </summary>
        public Tween ToScaleZ(double value)
        {

            GetScaleZ().To(value);
            return this;
        }

        /// <summary>
        /// Sets the size instantly.
        /// </summary>
        public Tween SetSize(SizeF value)
        {

            GetSize()
                .From(value)
                .To(value)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the size instantly.
        /// </summary>
        public Tween SetSize(double width, double height)
        {
            return SetSize(new SizeF(width, height));
        }

        /// <summary>
        /// Sets the size instantly.
        /// </summary>
        public Tween SetSize(double size)
        {
            return SetSize(new SizeF(size, size));
        }

        /// <summary>
        /// Sets the width instantly.
        /// </summary>
        public Tween SetWidth(double size)
        {
            GetSizeX()
                .From(size)
                .To(size)
                .Duration(0);
            return this;
        }

        /// <summary>
        /// Sets the height instantly.
        /// </summary>
        public Tween SetHeight(double size)
        {
            GetSizeY()
                .From(size)
                .To(size)
                .Duration(0);
            return this;
        }

        private SizeTween GetSize()
        {
            if (!(current is SizeTween))
            {
                foreach (var item in tweens)
                    if (item is SizeTween)
                        return (SizeTween)item;

                if (!(source is ITweenableSize))
                    throw new InvalidCastException("Could not tween size on ITweenable '" + source + "', does not implement ITweenableSize");
                current = new SizeTween((ITweenableSize)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (SizeTween)current;
        }

        /// <summary>
        /// Sets the size to transition from.
        /// </summary>
        public Tween FromSize(SizeF value)
        {

            GetSize().From(value);
            return this;
        }

        /// <summary>
        /// Sets the size to transition from.
        /// </summary>
        public Tween FromSize(double width, double height)
        {
            return FromSize(new SizeF(width, height));
        }

        /// <summary>
        /// Sets the size to transition from.
        /// </summary>
        public Tween FromSize(double size)
        {
            return FromSize(new SizeF(size, size));
        }

        /// <summary>
        /// Sets the size to transition to.
        /// </summary>
        public Tween ToSize(SizeF value)
        {

            GetSize().To(value);
            return this;
        }

        /// <summary>
        /// Sets the size to transition to.
        /// </summary>
        public Tween ToSize(double width, double height)
        {
            return ToSize(new SizeF(width, height));
        }

        /// <summary>
        /// Sets the size to transition to.
        /// </summary>
        public Tween ToSize(double size)
        {
            return ToSize(new SizeF(size, size));
        }



        private WidthTween GetSizeX()
        {
            if (!(current is WidthTween))
            {
                foreach (var item in tweens)
                    if (item is WidthTween)
                        return (WidthTween)item;

                if (!(source is ITweenableSize))
                    throw new InvalidCastException("Could not tween size x on ITweenable '" + source + "', does not implement ITweenableSize");
                current = new WidthTween((ITweenableSize)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (WidthTween)current;
        }

        /// <summary>
        /// Sets the width to transition from.
        /// </summary>
        public Tween FromWidth(double value)
        {

            GetSizeX().From(value);
            return this;
        }

        /// <summary>
        /// Sets the width to transition to.
        /// </summary>
        public Tween ToWidth(double value)
        {

            GetSizeX().To(value);
            return this;
        }

        private HeightTween GetSizeY()
        {
            if (!(current is HeightTween))
            {
                foreach (var item in tweens)
                    if (item is HeightTween)
                        return (HeightTween)item;

                if (!(source is ITweenableSize))
                    throw new InvalidCastException("Could not tween size y on ITweenable '" + source + "', does not implement ITweenableSize");
                current = new HeightTween((ITweenableSize)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (HeightTween)current;
        }

        /// <summary>
        /// Sets the height to transition from.
        /// </summary>
        public Tween FromHeight(double value)
        {

            GetSizeY().From(value);
            return this;
        }

        /// <summary>
        /// Sets the height to transition to.
        /// </summary>
        public Tween ToHeight(double value)
        {

            GetSizeY().To(value);
            return this;
        }

        /// <summary>
        /// Sets the rotation instantly.
        /// </summary>
        public Tween SetRot(float value)
        {

            GetRotation()
                .From(value)
                .To(value)
                .Duration(0);
            return this;
        }

        private RotationTween GetRotation()
        {
            if (!(current is RotationTween))
            {
                foreach (var item in tweens)
                    if (item is RotationTween)
                        return (RotationTween)item;

                if (!(source is ITweenableRotation))
                    throw new InvalidCastException("Could not tween rotation on ITweenable '" + source + "', does not implement ITweenableRotation");
                current = new RotationTween((ITweenableRotation)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (RotationTween)current;
        }

        /// <summary>
        /// Sets the rotation to transition from.
        /// </summary>
        public Tween FromRot(float value)
        {

            GetRotation().From(value);
            return this;
        }

        /// <summary>
        /// Sets the rotation to transition to.
        /// </summary>
        public Tween ToRot(float value)
        {

            GetRotation().To(value);
            return this;
        }

        /// <summary>
        /// Sets the color instantly.
        /// </summary>
        public Tween SetColor(HdrColor value)
        {

            GetColor()
                .From(value)
                .To(value)
                .Duration(0);
            return this;
        }

        private ColorTween GetColor()
        {
            if (!(current is ColorTween))
            {
                foreach (var item in tweens)
                    if (item is ColorTween)
                        return (ColorTween)item;

                if (!(source is ITweenableColor))
                    throw new InvalidCastException("Could not tween color on ITweenable '" + source + "', does not implement ITweenableColor");
                current = new ColorTween((ITweenableColor)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (ColorTween)current;
        }

        /// <summary>
        /// Sets the color to transition from.
        /// </summary>
        public Tween FromColor(HdrColor value)
        {

            GetColor().From(value);
            return this;
        }

        /// <summary>
        /// Sets the color to transition to.
        /// </summary>
        public Tween ToColor(HdrColor value)
        {

            GetColor().To(value);
            return this;
        }

        /// <summary>
        /// Sets how colors should be transitioned.
        /// </summary>
        public Tween FromColor(HdrColor value, ColorLerpMode mode)
        {
            // The mode is set before From so the colour tween holds the mode when it receives the
            // start value. A call with just a value and a mode binds to this overload, because C#
            // prefers the candidate without omitted optional parameters.
            var c = GetColor();
            c.Mode = mode;
            c.From(value);
            return this;
        }

        /// <summary>
        /// Sets how colors should be transitioned.
        /// </summary>
        public Tween FromColor(HdrColor value, ColorLerpMode mode, bool premultiplied = false)
        {
            var c = GetColor();
            c.Mode = mode;
            // In this overload Premultiplied is always written, so leaving the argument out resets
            // it to false even if an earlier call had set it to true.
            c.Premultiplied = premultiplied;
            c.From(value);
            return this;
        }

        /// <summary>
        /// Sets how colors should be transitioned.
        /// </summary>
        public Tween ToColor(HdrColor value, ColorLerpMode mode, bool premultiplied = false)
        {
            var c = GetColor();
            c.Mode = mode;
            // As with FromColor, the mode and the premultiplied flag are set on the single colour
            // tween shared by From and To, so the last call wins for both ends.
            c.Premultiplied = premultiplied;
            c.To(value);
            return this;
        }

        /// <summary>
        /// Sets the opacity instantly.
        /// </summary>
        public Tween SetOpacity(double value)
        {

            GetOpacity()
                .From(value)
                .To(value)
                .Duration(0);
            return this;
        }

        private OpacityTween GetOpacity()
        {
            if (!(current is OpacityTween))
            {
                foreach (var item in tweens)
                    if (item is OpacityTween)
                        return (OpacityTween)item;

                if (!(source is ITweenableOpacity))
                    throw new InvalidCastException("Could not tween opacity on ITweenable '" + source + "', does not implement ITweenableOpacity");
                current = new OpacityTween((ITweenableOpacity)source, thisManager)
                {
                    FixedManager = true
                };
                SetDefaults(current);
                tweens.Add(current);
            }
            return (OpacityTween)current;
        }

        /// <summary>
        /// Sets the opacity to transition from.
        /// </summary>
        public Tween FromOpacity(double value)
        {

            GetOpacity().From(value);
            return this;
        }

        /// <summary>
        /// Sets the opacity to transition to.
        /// </summary>
        public Tween ToOpacity(double value)
        {

            GetOpacity().To(value);
            return this;
        }

        /// <summary>
        /// Sets the duration in seconds for all operations, and for any future operations.
        /// </summary>
        public Tween Duration(double seconds)
        {
            return Duration(TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * seconds)));
        }

        /// <summary>
        /// Sets the duration for all operations, and for any future operations.
        /// </summary>
        public Tween Duration(TimeSpan val)
        {
            // The new duration is stored for tweens created later and also pushed to every
            // existing one. Calling Duration after Set* therefore replaces the zero durations that
            // Set* gave.
            defaultDuration = val;

            foreach (var item in tweens)
                ((ITween)item).Duration(defaultDuration);
            return this;
        }

        /// <summary>
        /// Sets the duration for the last added operation.
        /// </summary>
        public Tween DurationCurrent(TimeSpan val)
        {
            // Before any property operation has been added, current is null, so all the *Current
            // methods require at least one From/To/Set call first. The TimeSpan overload passes
            // TotalSeconds, so it keeps fractions below a tick that Delay(TimeSpan) would not see.
            current.Duration(val.TotalSeconds);
            return this;
        }

        /// <summary>
        /// Sets the duration for the last added operation.
        /// </summary>
        public Tween DurationCurrent(double seconds)
        {
            current.Duration(seconds);
            return this;
        }

        /// <summary>
        /// Sets the easing formula for all operations, and for any future operations.
        /// </summary>
        public Tween Ease(IEasing formula)
        {
            // This works the same way as Duration: the ease is stored for tweens created later and
            // applied to all existing ones, overriding any earlier EaseCurrent.
            defaultEase = formula;

            foreach (var item in tweens)
                ((ITween)item).Ease(defaultEase);
            return this;
        }

        /// <summary>
        /// Sets the easing formula for the last added operation.
        /// </summary>
        public Tween EaseCurrent(IEasing formula)
        {
            current.Ease(formula);
            return this;
        }

        /// <summary>
        /// Sets a callback to run after the last added operation has finished.
        /// </summary>
        public Tween OnFinishCurrent(Action callback)
        {
            current.OnFinish(callback);
            return this;
        }

        /// <summary>
        /// Sets a callback to run after all operations have finished.
        /// </summary>
        public Tween OnFinish(Action<Tween> callback)
        {
            // Callbacks accumulate; each call adds another handler, and every one of them runs on
            // finish.
            finish += callback;
            return this;
        }

        /// <summary>
        /// Sets a callback to run before the last added operation starts.
        /// </summary>
        public Tween OnStartCurrent(Action callback)
        {
            current.OnStart(callback);
            return this;
        }

        /// <summary>
        /// Sets a callback to run before all operations start.
        /// </summary>
        public Tween OnStart(Action<Tween> callback)
        {
            start += callback;
            return this;
        }

        /// <summary>
        /// Sets a callback to run every tick of a Tween
        /// </summary>
        public Tween OnTick(Action<Tween> callback)
        {
            tick += callback;
            return this;
        }

        /// <summary>
        /// Sets the delay for the last added operation.
        /// </summary>
        public Tween DelayCurrent(TimeSpan duration)
        {
            current.Delay(duration.TotalSeconds);
            return this;
        }

        /// <summary>
        /// Sets the delay for the last added operation.
        /// </summary>
        public Tween DelayCurrent(double seconds)
        {
            current.Delay(seconds);
            return this;
        }

        /// <summary>
        /// Sets the delay for all tweens in this sequence.
        /// </summary>
        public Tween Delay(TimeSpan duration)
        {
            // This delay applies to the Tween as a whole, before its private manager receives any
            // time. It is separate from DelayCurrent, which delays a single child inside that
            // manager's timeline.
            delay = duration;
            return this;
        }

        /// <summary>
        /// Sets the delay for all tweens in this sequence.
        /// </summary>
        public Tween Delay(double seconds)
        {
            // This uses the same tick conversion as Duration(double), so it truncates the same
            // way.
            delay = TimeSpan.FromTicks((long)(TimeSpan.TicksPerSecond * seconds));
            return this;
        }

        /// <summary>
        /// Starts the operation.
        /// </summary>
        public Tween Start()
        {
            // Resetting started lets the start callbacks fire again when the tween is restarted;
            // without it a second Start() would skip them.
            started = false;
            // lastTime is cleared so that a Resume() issued before the first tick does not carry
            // over a position from an earlier run.
            lastTime = TimeSpan.Zero;
            // The private manager's clock is brought back to zero before the children are started,
            // so the times they register with are measured from the start of this tween rather
            // than from where an earlier run stopped.
            thisManager.Update(TimeSpan.Zero);

            foreach (var tween in tweens)
                tween.Start();

            (manager ?? RealTime).Add(this);
            state = TweenState.Playing;
            return this;
        }

        /// <summary>
        /// Cancels and stops the operation.
        /// </summary>
        public virtual void Cancel()
        {
            foreach (var tween in tweens)
                tween.Cancel();

            (manager ?? RealTime).Remove(this);

            state = TweenState.Stopped;
        }

        /// <summary>
        /// Pauses the operation at the current position.
        /// </summary>
        public virtual void Pause()
        {
            // A child that has already ended stays ended.
            foreach (var tween in tweens)
                if (tween.State != TweenState.Stopped)
                    tween.Pause();

            (manager ?? RealTime).Remove(this);

            state = TweenState.Paused;
        }

        /// <summary>
        /// Resumes the operation at the current position.
        /// </summary>
        public virtual void Resume()
        {
            foreach (var tween in tweens)
                if (tween.State != TweenState.Stopped)
                    tween.Resume();

            (manager ?? RealTime).Resume(this, lastTime);

            state = TweenState.Playing;
        }

        /// <summary>
        /// Finished the operation at once.
        /// </summary>
        public virtual void Finish()
        {
            // An inactive tween is first started so that it is registered and its children are
            // initialised before they are forced to their end values. Without this, Finish on a
            // tween that has never started would finish children that have no start state.
            if (state == TweenState.Inactive)
                Start();
            bool ended = state == TweenState.Stopped;

            // Each child is forced to its end state. The finish callback then fires exactly once
            // here, even though no further tick takes place, unless the tween had already ended.
            foreach (var tween in tweens)
                tween.Finish();

            state = TweenState.Stopped;
            if (!ended)
                finish?.Invoke(this);

            (manager ?? RealTime).Remove(this);
        }

        /// <summary>
        /// Sets the <see cref="ITweenManager"/> to manage this tween.
        /// </summary>
        public Tween ManagedBy(ITweenManager manager)
        {
            // Only the scheduling manager is changed. If this is called while the tween is
            // running, Pause, Resume, Cancel and Finish will then address the new manager rather
            // than the one holding the tween.
            this.manager = manager;
            return this;
        }

        /// <summary>
        /// The point at which this tween started on it's manager. Set when the tween starts.
        /// </summary>
        public TimeSpan StartTime { get; set; }

        public ITweenManager Manager
        {
            get { return manager; }
        }

        public TweenState State
        {
            get { return state; }
        }

        /// <summary>
        /// The interface overloads take a parameterless callback. They wrap it and discard the
        /// Tween argument, so the callback is added to the same event list as the typed overloads.
        /// </summary>
        IBaseTween IBaseTween.OnFinish(Action callback)
        {
            return OnFinish(t =>
            {
                callback();
            });
        }

        IBaseTween IBaseTween.OnStart(Action callback)
        {
            return OnStart(t => 
            {
                callback();
            });
        }

        IBaseTween IBaseTween.Start()
        {
            return Start();
        }

        IBaseTween IBaseTween.ManagedBy(ITweenManager manager)
        {
            return ManagedBy(manager);
        }

        /// <summary>
        /// Overall progress is the least progress among the children. For example, children at 1.0
        /// and 0.4 give 0.4. An empty Tween reports 0.
        /// </summary>
        public double Progress
        {
            get
            {
                // A Tween with no operations reports 0 rather than the sentinel.
                if (tweens.Count == 0)
                    return 0;

                // int.MaxValue is only a starting value large enough that the first child's
                // progress always replaces it.
                double minProg = int.MaxValue;
                for (int i = 0; i < tweens.Count; i++)
                {
                    minProg = Math.Min(tweens[i].Progress, minProg);
                }

                return minProg;
            }
        }
        /// <summary>
        /// Written by Start, Pause, Resume, Cancel, Finish, and by Tick on completion; Finish reads
        /// it to decide whether to start first.
        /// </summary>
        private TweenState state;
    }
}
