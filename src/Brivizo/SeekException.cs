/*
 * An exception type for seeking failures, with the three usual constructors.
 */
using System;

namespace Brivizo
{
	public class SeekException : Exception
	{
		#region Constructors

		/// <summary>
		/// Supplies a default message when none is given.
		/// </summary>
		public SeekException ()
			:base ("An exception occurred while seeking.")
		{

		}

		public SeekException (string message)
			:base (message)
		{

		}

		public SeekException (string message, Exception innerException)
			:base (message, innerException)
		{

		}	

		#endregion
	}
}
