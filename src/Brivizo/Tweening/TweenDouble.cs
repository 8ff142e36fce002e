/*
 * Tween over a plain double: Calc.Lerp blends the endpoints, and the value lives in a private
 * field that CurrentValue exposes read-only.
 */
namespace Brivizo.Tweening
{
	public class TweenDouble : BaseTween<double>
	{
		public TweenDouble(ITweenManager manager = null) : base(manager)
		{
		}

		protected override double Lerp(double from, double to, double alpha)
		{
			return Calc.Lerp(from, to, alpha);
		}

		private double value;
		public double CurrentValue { get { return value; } }

		protected override double Value
		{
			get { return value; }
			set { this.value = value; }
		}
	}
}
