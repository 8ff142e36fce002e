/*
 * Non-generic base for tweens; GetProgress works only when the concrete type also implements
 * ITween, otherwise it throws.
 */
using System;

namespace Brivizo.Tweening
{
	public abstract class BaseTween
	{
		public double GetProgress()
		{
			if (this is ITween asTween) return asTween.Progress;
			throw new InvalidCastException($"Cannot GetProcess() on BaseTween of type {GetType().Name}: was not an ITween.");
		}

		public abstract void Validate();
	}
}
