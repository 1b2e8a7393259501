using System;

namespace Sage.Common.Expressions
{
	/// <summary>
    /// Implements a typed exception class for ExpressionLibrary.
	/// </summary>

	public class ExpressionLibraryException : Exception
	{
        /// <summary>
        /// Creates an instance of a new ExpressionLibraryException.
        /// </summary>
		/// <param name="message">The exception message to report.</param>
        protected ExpressionLibraryException(string message)
			: base(message)
		{}
	}
}
