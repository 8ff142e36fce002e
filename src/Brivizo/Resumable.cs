/*
 * Runs a job in steps behind an abstract Resumable base. Tick asks the child's Start for an
 * enumerator the first time, then advances it by one step. RunUntil repeats Tick until the job
 * ends, Pause is called or a time limit passes. When the enumerator runs out, Tick disposes it,
 * marks the job done and raises OnFinish. Reset disposes it and clears the flags so the next Tick
 * starts over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Brivizo
{
	public abstract class Resumable : IDisposable
	{
		public abstract void Run (TickDelegate del);

		public abstract void RunUntil (TimeSpan timeLimit, TickDelegate del = null);

		public abstract bool Tick ();

		public abstract void Pause ();

		public abstract void Reset ();

		public abstract void Dispose ();

		public abstract bool Done { get; }
	}

	public class Resumable<T> : Resumable
		where T:IResumable
	{
		T child;
		IEnumerator<int> process;
		bool paused;
		bool done;
		bool disposed;
		
		public event Action<Resumable<T>> OnFinish;


		public Resumable(T value)
		{
			child = value;
		}

		public override void Run (TickDelegate del)
		{
			RunUntil (TimeSpan.Zero, del);
		}

		public override void RunUntil (TimeSpan timeLimit, TickDelegate del = null)
		{
			paused = false;

			Stopwatch stopwatch = null;
			// A zero or negative limit creates no stopwatch, which is how Run loops without a time
			// limit.
			if (timeLimit > TimeSpan.Zero) {
				stopwatch = new Stopwatch ();
				stopwatch.Start ();
			}

			// Pause, which del can call on the instance it is passed, ends the loop before the
			// next step.
			while (!paused) {
				if (!Tick ())
					break;

				// Checked only after a step, so at least one step runs and a long step can
				// overshoot. del is skipped for the step that hits the limit.
				if (stopwatch != null && stopwatch.Elapsed.Ticks >= timeLimit.Ticks)
					break;

				if(del != null) 
					del (this);
			}
		}

		public override bool Tick ()
		{
			if (process == null)
				GetProcess ();

			bool tick = process.MoveNext ();

			if (!tick) {
				Dispose ();
				done = true;
				// Copied to a local so a handler removed between the null check and the call
				// cannot cause a null invocation.
				var OnFinish = this.OnFinish;
				if(OnFinish != null)
					OnFinish (this);
			}

			return tick;
		}

		public override void Pause ()
		{
			paused = true;
		}

		public override void Reset ()
		{
			Dispose ();
			// The next Tick starts the job again with a fresh enumerator.
			process = null;
			disposed = false;
			done = false;
		}

		IEnumerator<int> GetProcess()
		{
			// *** there is not really a reason to implement a 3rd party IEnumerator<int> when each child is iterated onlt once anyway ***
			this.process = child.Start ().GetEnumerator();
			return process;
		}

		#region IDisposable Support

		public override void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}


		protected virtual void Dispose (bool disposing)
		{
			// Guards against a second dispose; Reset clears this flag.
			if (disposed)
				return;

			// The finalizer passes false and leaves the enumerator alone. Exceptions from
			// disposing it are swallowed.
			if (disposing) {
				try {
					if (process != null)
						process.Dispose ();
				}
				catch {
				
				}
			}
			disposed = true;
		}

		~Resumable ()
		{
			Dispose (false);
		}

		#endregion

		#region Properties

		public T Value {
			get {
				return child;
			}
			protected set {
				child = value;
			}
		}

		public override bool Done {
			get {
				return done;
			}
		}

		#endregion


	}
}
