/*
 * Checks the tweening library through a TweenManager that each test creates and drives itself. At
 * calls Update with an absolute time, so every call is one frame at that time. Tweens are set up
 * with fluent calls and registered with Start. Their values change during later updates, or at
 * once for Set-style steps and Finish. A tween's clock begins at the manager's last update time,
 * which is why tweens started mid-test reach halfway half a duration after that update. Sequence
 * and Parallel groups start their children themselves. The last test instead uses the shared
 * game-time and real-time managers.
 */
using System;
using System.Collections.Generic;
using Brivizo.Easing;
using Brivizo.Tweening;
using Brivizo.Tweening.Tweenable;
using Xunit;

namespace Brivizo.Tests
{
    public class TweenTests
    {
        /// <summary>The easing handed in by the caller: t squared.</summary>
        class Square : IEasing
        {
            public double Ease(double t) => t * t;
        }

        /// <summary>A game object exposing every tweenable property (3D position and scale explicitly).</summary>
        class Sprite : ITweenablePosition, ITweenablePosition3D, ITweenableXYZ, ITweenableScale, ITweenableScale3D,
            ITweenableScaleXYZ, ITweenableSize, ITweenableRotation, ITweenableColor, ITweenableOpacity
        {
            public Vector2 Position { get; set; }
            public Vector3 Position3D { get; set; }
            /// <summary>
            /// The 3D position is implemented explicitly, so the 2D Position and the 3D Position3D
            /// can be tweened independently. Scale3D works the same way.
            /// </summary>
            Vector3 ITweenablePosition3D.Position { get => Position3D; set => Position3D = value; }
            public double X { get; set; }
            public double Y { get; set; }
            public double Z { get; set; }
            public Vector2 Scale { get; set; }
            public Vector3 Scale3D { get; set; }
            Vector3 ITweenableScale3D.Scale { get => Scale3D; set => Scale3D = value; }
            public double ScaleX { get; set; }
            public double ScaleY { get; set; }
            public double ScaleZ { get; set; }
            public SizeF Size { get; set; }
            public float Rotation { get; set; }
            public HdrColor Color { get; set; }
            public double Opacity { get; set; }
        }

        /// <summary>
        /// Dot implements only the position interface, which makes other targets fail on it.
        /// </summary>
        class Dot : ITweenablePosition
        {
            public Vector2 Position { get; set; }
        }

        /// <summary>One game-loop frame at the absolute time <paramref name="seconds"/>.</summary>
        static void At(TweenManager m, double seconds) => m.Update(TimeSpan.FromSeconds(seconds));

        [Fact]
        public void DoubleGenericAndSetTweens()
        {
            var m = new TweenManager();
            int starts = 0, ticks = 0, finishes = 0, setFinishes = 0;
            var d = Tween.Double(m);
            // The value waits one second, then runs from 10 to 20 over two seconds, with progress
            // squared by Square.
            d.From(10).To(20).Duration(2).Delay(1).Ease(new Square())
                .OnStart(() => starts++).OnTick(v => ticks++).OnFinish(() => finishes++).Start();
            double g = 0;
            // The generic tween reads its start value, 0, from the getter and interpolates
            // linearly to 8 over two seconds.
            Tween.Generic<double>(() => g, v => g = v, (a, b, t) => a + (b - a) * t, m).To(8).Duration(2).Start();
            string label = "idle";
            // The Set tween assigns "done" on the first update and finishes then.
            Tween.Set(v => label = v, "done", m).OnFinish(() => setFinishes++).Start();

            At(m, 0.5);
            Assert.Equal((0, 0, 0d), (starts, ticks, d.CurrentValue)); // still in its delay
            // g = 0 + (8 − 0) × (0.5 / 2) = 2.
            Assert.Equal((2d, "done"), (g, label));
            At(m, 1);
            // At time 1 the delay ends, OnStart fires and the value equals From.
            Assert.Equal((1, 10d), (starts, d.CurrentValue));
            At(m, 2);
            // Progress is (2 − 1) / 2 = 0.5, which Square eases to 0.25, so 10 + 10 × 0.25 = 12.5.
            // The generic tween has already reached 8.
            Assert.Equal((12.5, 8d, 0), (d.CurrentValue, g, finishes)); // half time, eased to 0.25
            At(m, 3);
            int ticksAtEnd = ticks;
            At(m, 4);
            Assert.Equal((20d, 1d), (d.CurrentValue, d.Progress));
            // The tick count at time 3 is unchanged by the update at 4, so a finished tween
            // receives no more ticks. Start and finish callbacks each run once.
            Assert.Equal((1, 1, 1, ticksAtEnd), (starts, finishes, setFinishes, ticks));

            // A set-only generic tween has no getter, so it needs From.
            Assert.Throws<ArgumentException>(() => Tween.Generic<double>(v => g = v, (a, b, t) => b, m).To(1).Start());
        }

        [Fact]
        public void TweenableObjectReachesEachTarget()
        {
            var m = new TweenManager();
            var s = new Sprite { Color = new HdrColor(0, 0, 0, 1) };
            // One tween holds many targets. Targets with no From begin at the property's current
            // value, and all of them share the two-second duration.
            s.Tween(m).FromPos(2, 4).ToPos(10, 20).ToPos(new Vector3(1, 2, 3)).ToX(5).ToY(6).ToZ(7)
                .ToScale(2, 2).ToScale(3, 3, 3).ToScaleX(4).ToScaleY(5).ToScaleZ(6).ToSize(100, 50)
                .ToRot(1.5f).ToColor(new HdrColor(1, 0, 0, 1)).ToOpacity(0.5).Duration(2).Start();

            At(m, 1);
            // The default interpolation is linear: position is 2 + (10 − 2) × 0.5 = 6 and 4 + (20
            // − 4) × 0.5 = 12, and opacity goes from 0 to 0.5, reaching 0.25.
            Assert.Equal((6d, 12d, 0.25), (s.Position.X, s.Position.Y, s.Opacity));
            Assert.Equal((0.5, 0d, 1d), (s.Color.R, s.Color.G, s.Color.A));
            At(m, 2);
            Assert.Equal((10d, 20d), (s.Position.X, s.Position.Y));
            Assert.Equal(new Vector3(1, 2, 3), s.Position3D);
            Assert.Equal((5d, 6d, 7d), (s.X, s.Y, s.Z));
            Assert.Equal((2d, 2d), (s.Scale.X, s.Scale.Y));
            Assert.Equal(new Vector3(3, 3, 3), s.Scale3D);
            Assert.Equal((4d, 5d, 6d), (s.ScaleX, s.ScaleY, s.ScaleZ));
            Assert.Equal(new SizeF(100, 50), s.Size);
            Assert.Equal((1.5f, 0.5), (s.Rotation, s.Opacity));
            Assert.Equal((1d, 0d, 0d, 1d), (s.Color.R, s.Color.G, s.Color.B, s.Color.A));

            // Set* applies at once, From*/To* run over the duration.
            Tween.Target(s, m).SetWidth(30).FromHeight(0).ToHeight(40).Duration(1).Start();
            Assert.Equal(new SizeF(30, 0), s.Size);
            At(m, 2.5);
            // The tween started after the update at time 2, so 2.5 is halfway and the height is
            // 20. The width set by SetWidth stays at 30.
            Assert.Equal(new SizeF(30, 20), s.Size);
            At(m, 3);
            Assert.Equal(new SizeF(30, 40), s.Size);

            // ToOpacity needs the opacity interface, which Dot lacks.
            Assert.Throws<InvalidCastException>(() => new Dot().Tween(m).ToOpacity(1));
        }

        [Fact]
        public void SequenceRunsChildrenInTurnWithPause()
        {
            var m = new TweenManager();
            var s = new Sprite();
            int pauseStarts = 0, done = 0;
            var pause = Tween.Pause(1, m).OnStart(() => pauseStarts++);
            // The children are passed unstarted, and the sequence starts each one in turn: X to 10
            // over 0–1, the pause over 1–2, then X to 20 over 2–3.
            Tween.Sequence(m, s.Tween(m).ToX(10).Duration(1), pause, s.Tween(m).ToX(20).Duration(1))
                .OnFinish(_ => done++).Start();

            At(m, 0.5);
            Assert.Equal(5d, s.X);
            At(m, 1);
            At(m, 1.5);
            Assert.Equal((10d, 0.5), (s.X, pause.Progress)); // the pause holds the value
            At(m, 2);
            At(m, 2.5);
            // The third child starts from the current X of 10, so halfway gives 15.
            Assert.Equal((15d, 0), (s.X, done));
            At(m, 3);
            At(m, 3.5);
            // The pause's OnStart ran once, and the sequence finished once.
            Assert.Equal((20d, 1, 1), (s.X, pauseStarts, done));
        }

        [Fact]
        public void PauseProgressFollowsItsDelayAndDuration()
        {
            var m = new TweenManager();
            var pause = Tween.Pause(2, m);
            ((ITween)pause).Delay(1);
            pause.Start();
            var seen = new List<double>();
            foreach (var t in new[] { 0.5, 1.5, 2, 2.5, 3 })
            {
                At(m, t);
                seen.Add(pause.Progress);
            }
            // Progress stays 0 during the one-second delay, then rises linearly over the duration:
            // at 1.5 it is (1.5 − 1) / 2 = 0.25, and at 3 it is 1.
            Assert.Equal(new[] { 0, 0.25, 0.5, 0.75, 1 }, seen);
        }

        [Fact]
        public void SequenceRepeatLoopAndInvalid()
        {
            var m = new TweenManager();
            var s = new Sprite();
            var l = new Sprite();
            int done = 0;
            // Repeat(1) runs the two-second sequence twice, over 0–2 and 2–4, and finishes once at
            // 4.
            Tween.Sequence(m, s.Tween(m).FromX(0).ToX(10).Duration(1), s.Tween(m).FromY(0).ToY(10).Duration(1))
                .Repeat(1).OnFinish(_ => done++).Start();
            // Pause(1) adds a one-second wait after each pass, so the loop's passes start at 0, 2
            // and 4.
            var loop = Tween.Sequence(m, l.Tween(m).FromX(0).ToX(10).Duration(1)).Pause(1).Loop().Start();

            foreach (var t in new[] { 0.5, 1, 1.5, 2, 2.5 })
                At(m, t);
            // At 2.5 the second run has reset X through FromX. Y has not been restarted yet and
            // keeps 10 from the first run.
            Assert.Equal((5d, 10d, 0), (s.X, s.Y, done)); // second run
            Assert.Equal(5d, l.X); // second loop
            foreach (var t in new[] { 3, 3.5, 4, 4.5 })
                At(m, t);
            Assert.Equal((10d, 10d, 1), (s.X, s.Y, done));
            Assert.Equal(5d, l.X); // third loop

            // Finish on a looping sequence throws. Cancel stops it where it is, leaving X at 5.
            Assert.Throws<InvalidOperationException>(() => loop.Finish());
            loop.Cancel();
            At(m, 5);
            Assert.Equal(5d, l.X);

            // A looping sequence that is not the last item can never let the next one run.
            var invalid = Tween.Sequence(m, Tween.Sequence(m, Tween.Pause(1, m)).Loop(), Tween.Pause(1, m));
            Assert.Throws<InvalidTweenSequenceException>(() => invalid.Start());

            // An empty sequence that repeats or loops restarts on the next update, not inside its own Start.
            Tween.Sequence(m).Loop().Start();
            Tween.Sequence(m).Repeat(1).OnFinish(_ => done++).Start();
            At(m, 6);
            At(m, 7);
            // Of the two empty sequences, only the repeating one finishes, and it does so once,
            // raising done from 1 to 2. The looping one never finishes.
            Assert.Equal(2, done);
        }

        [Fact]
        public void ParallelRunsTogetherAndEndsWithTheLongest()
        {
            var m = new TweenManager();
            var s = new Sprite();
            int done = 0;
            Tween.Parallel(m, s.Tween(m).ToX(10).Duration(1), s.Tween(m).ToY(10).Duration(2))
                .OnFinish(_ => done++).Start();

            At(m, 0.5);
            // At 0.5 the children run side by side: X = 10 × 0.5 and Y = 10 × 0.25.
            Assert.Equal((5d, 2.5), (s.X, s.Y));
            At(m, 1);
            At(m, 1.5);
            // The group has not finished while the two-second child is still running.
            Assert.Equal((10d, 7.5, 0), (s.X, s.Y, done));
            At(m, 2);
            At(m, 2.5);
            Assert.Equal((10d, 10d, 1), (s.X, s.Y, done));

            // A child that ends as it starts counts; an empty group repeats once an update and ends once.
            int zeroDone = 0, emptyDone = 0, starts = 0;
            // The zero-length pause ends as it starts and still counts toward the group's end. X
            // runs back from 10 to 0 over 2.5–3.5.
            Tween.Parallel(m, Tween.Pause(0, m), s.Tween(m).ToX(0).Duration(1)).OnFinish(_ => zeroDone++).Start();
            // Over the three updates the empty group starts three times (the first run plus two
            // repeats) and finishes once. The looping empty group never ends.
            Tween.Parallel(m).Repeat(2).OnStart(_ => starts++).OnFinish(_ => emptyDone++).Start();
            Tween.Parallel(m).Loop().Start();
            foreach (var t in new[] { 3, 3.5, 4 })
                At(m, t);
            Assert.Equal((0d, 1, 3, 1), (s.X, zeroDone, starts, emptyDone));
        }

        [Fact]
        public void WaitUntilHoldsTheSequenceUntilTrue()
        {
            var m = new TweenManager();
            var s = new Sprite();
            bool ready = false;
            int polls = 0, done = 0;
            // The predicate is polled on every update, and the next child starts only after it
            // returns true.
            Tween.Sequence(m, Tween.WaitUntil(_ => { polls++; return ready; }, m), s.Tween(m).ToX(10).Duration(1))
                .OnFinish(_ => done++).Start();

            At(m, 1);
            At(m, 2);
            Assert.Equal((0d, 0), (s.X, done));
            Assert.True(polls > 1);
            ready = true;
            At(m, 2.5);
            // Only a range is checked here: X has begun moving after the wait ended but has not
            // yet arrived.
            Assert.InRange(s.X, 1, 9);
            At(m, 3.5);
            Assert.Equal((10d, 1), (s.X, done));
        }

        [Fact]
        public void CancelPauseResumeAndFinish()
        {
            var m = new TweenManager();
            int finishes = 0;
            var d = Tween.Double(m);
            d.From(0).To(10).Duration(2).OnFinish(() => finishes++).Start();
            At(m, 1);
            d.Pause();
            At(m, 3);
            // Paused at time 1, when the value is 5, it stays at 5 through the update at 3.
            Assert.Equal(5d, d.CurrentValue);
            d.Resume();
            At(m, 3.5);
            // The time spent paused is not counted: 1 + 0.5 = 1.5 seconds of two gives 7.5.
            Assert.Equal(7.5, d.CurrentValue); // continues where it paused
            d.Finish();
            At(m, 5);
            // Finish sets the end value and runs OnFinish once, and the later update does not run
            // it again.
            Assert.Equal((10d, 1), (d.CurrentValue, finishes));

            var c = Tween.Double(m);
            c.From(0).To(10).Duration(2).OnFinish(() => finishes++).Start();
            At(m, 6);
            c.Cancel();
            At(m, 8);
            // This tween started after the update at 5, so it is halfway at 6. Cancel keeps that
            // value and skips OnFinish.
            Assert.Equal((5d, 1), (c.CurrentValue, finishes));

            var s = new Sprite();
            int seqDone = 0;
            var seq = Tween.Sequence(m, s.Tween(m).ToX(10).Duration(1), s.Tween(m).ToY(10).Duration(1))
                .OnFinish(_ => seqDone++).Start();
            At(m, 8.5);
            seq.Pause();
            At(m, 10);
            Assert.Equal(5d, s.X);
            seq.Resume();
            At(m, 10.25);
            // Half a second ran before the pause and 0.25 after it, so X is 10 × 0.75 = 7.5.
            Assert.Equal(7.5, s.X);
            seq.Finish();
            // Finish completes every remaining child at once, then runs the sequence's OnFinish a
            // single time.
            Assert.Equal((10d, 10d, 1), (s.X, s.Y, seqDone));
            At(m, 12);
            Assert.Equal(1, seqDone);

            var cancelled = new Sprite();
            var seq2 = Tween.Sequence(m, cancelled.Tween(m).ToX(10).Duration(1)).OnFinish(_ => seqDone++).Start();
            At(m, 12.5);
            seq2.Cancel();
            At(m, 14);
            // The cancelled sequence leaves its child at its halfway value, and no finish callback
            // runs.
            Assert.Equal((5d, 1), (cancelled.X, seqDone));
        }

        [Fact]
        public void ZeroLengthPauseInSequenceSkipsNothing()
        {
            var m = new TweenManager();
            var s = new Sprite();
            int done = 0;
            Tween.Sequence(m, Tween.Pause(0, m), s.Tween(m).ToX(10).Duration(1), s.Tween(m).ToY(10).Duration(1))
                .OnFinish(_ => done++).Start();

            At(m, 0.5);
            // The zero pause ends on the first update without using up time, so X already reaches
            // 5 at 0.5.
            Assert.Equal((5d, 0d), (s.X, s.Y));
            At(m, 1.5);
            Assert.InRange(s.Y, 4, 6);
            Assert.Equal((10d, 0), (s.X, done));
            At(m, 2.5);
            Assert.Equal((10d, 1), (s.Y, done));
        }

        [Fact]
        public void GroupPauseAndResumeLeaveAnEndedChildEnded()
        {
            var m = new TweenManager();
            var s = new Sprite();
            int done = 0, xDone = 0;
            var group = Tween.Parallel(m, s.Tween(m).ToX(10).Duration(1), s.Tween(m).ToY(30).Duration(3))
                .OnFinish(_ => done++).Start();
            // DurationCurrent and OnFinishCurrent apply only to the target just added: X runs for
            // one second and calls xDone, while Y runs for three seconds.
            var t = new Sprite().Tween(m).ToX(10).DurationCurrent(1).OnFinishCurrent(() => xDone++)
                .ToY(10).DurationCurrent(3).Start();

            At(m, 1.5);
            group.Pause();
            t.Pause();
            At(m, 2);
            group.Resume();
            t.Resume();
            At(m, 2.5);
            // The X child ended before the pause. Y has had 1.5 + 0.5 = 2 seconds of three, so it
            // is about 30 × 2 / 3 = 20.
            Assert.InRange(s.Y, 19, 21);
            Assert.Equal(0, done);
            At(m, 4);
            // Resume does not restart or finish the ended child again, so each finish callback
            // runs exactly once.
            Assert.Equal((30d, 1, 1), (s.Y, done, xDone));
        }

        [Fact]
        public void FinishAfterAChildEndedFinishesItOnce()
        {
            var m = new TweenManager();
            var s = new Sprite();
            int waits = 0, done = 0, xDone = 0;
            var seq = Tween.Sequence(m, Tween.WaitUntil(_ => true, m).OnFinish(() => waits++), s.Tween(m).ToY(10).Duration(1))
                .OnFinish(_ => done++).Start();
            At(m, 0.5);
            seq.Finish();
            // The wait already finished on the first update, so Finish completes only the Y child,
            // and the wait's OnFinish stays at one call.
            Assert.Equal((10d, 1, 1), (s.Y, waits, done));

            var t = s.Tween(m).ToX(10).Duration(1).OnFinish(_ => xDone++).Start();
            At(m, 2);
            // This tween had already ended during the update at 2, so Finish does not run its
            // OnFinish a second time.
            t.Finish();
            Assert.Equal((10d, 1), (s.X, xDone));
        }

        [Fact]
        public void UpdateDrivesGameAndRealTime()
        {
            var game = Tween.Double(Tween.GameTime);
            game.From(0).To(10).Duration(2).Start();
            // Without a manager argument, the tween uses real time rather than game time.
            var real = Tween.Double();
            real.From(0).To(10).Duration(2).Start();
            // Game time runs at half speed (slow motion); real-time tweens ignore it.
            Tween.Update(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(1));
            // Game time advances 0.5 of two seconds, giving 2.5. Real time advances 1 second,
            // giving 5.
            Assert.Equal((2.5, 5d), (game.CurrentValue, real.CurrentValue));
        }
    }
}
