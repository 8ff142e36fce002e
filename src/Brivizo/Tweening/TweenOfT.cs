using System;

namespace Brivizo.Tweening
{
    /// <summary>
    /// Tweens a value of any type, reading and writing it through getter and setter
    /// functions and interpolating it with the given lerp function.
    /// </summary>
	public class Tween<T> : BaseTween<T>, IBaseTween
	{
		private Func<T> get;
		private Action<T> set;

		private Func<T, T, double, T> lerp;
        
        public Tween(Func<T> get, Action<T> set, Func<T, T, double, T> lerp, ITweenManager manager = null) : base(manager)
		{
			this.get = get;
			this.set = set;
			this.lerp = lerp;
		}

        /// <summary>
        /// Creates a set-only tween, which needs From to be given before it is started.
        /// </summary>
        public Tween(Action<T> set, Func<T, T, double, T> lerp, ITweenManager manager = null) : this(null, set, lerp, manager)
        {
        }

        /// <summary>
        /// Validates before the base Start, so a missing getter fails up front.
        /// </summary>
        public override BaseTween<T> Start()
		{
            Validate();
		    return base.Start();
		}

        IBaseTween IBaseTween.Start()
        {
            return Start();
        }

        public override void Validate()
        {
            base.Validate();

            // Without a From value the start value has to be read through the getter.
            if (!hasFrom && get == null)
            {
                throw new ArgumentException("Tween<T> did not have a getter function or a From value.");
            }
        }

	    protected override T Lerp(T from, T to, double alpha)
		{
			return lerp(from, to, alpha);
		}

		protected override T Value
		{
			// With no getter this throws a NullReferenceException, which is why Validate insists
			// on a getter or a From value.
			get { return get(); }
			set { set(value); }
		}
	}
}
