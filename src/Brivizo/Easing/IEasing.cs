namespace Brivizo.Easing
{
	/// <summary>
	/// An easing formula: maps the linear progress t (0 to 1) of a tween to the eased progress.
	/// </summary>
	public interface IEasing
	{
		double Ease(double t);
	}
}
