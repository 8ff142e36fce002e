using System;

namespace Brivizo.Compression
{
	/// <summary>
	/// Exception class for GZip errors.
	/// </summary>
	public class DeflateException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DeflateException" /> class.
		/// </summary>
		public DeflateException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DeflateException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public DeflateException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DeflateException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="inner">The inner exception.</param>
		public DeflateException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
