/*
 * Carries the result of parsing an action expression. It holds the numbered format string, the
 * property names in argument order, their schema metadata at the same indexes, and whether any
 * name is an environment variable.
 */
using Sage.Common.Metadata.Model;

namespace Sage.Common.Actions
{
	/// <summary>
	/// Used to return parsing results to callers of the static ActionExpression.Parse method.
	/// </summary>
    public class ActionExpressionDetails
    {
		#region Private

		private string[] _oProperties;
		/// <summary>
		/// Same length and order as the property names; slots for environment variables hold null.
		/// </summary>
		private ISMEProperty[] _oPropertyMetaData;
		private string _strFormatted;
		private bool _bRequiresEnvironment;

		/// <summary>
		/// Shared zero-length arrays, so a fresh instance never returns null arrays; since they
		/// have no elements, no instance can change their contents.
		/// </summary>
		private static string[] EmptyProperties = new string[0];
		private static ISMEProperty[] EmptyPropertyMetaData = new ISMEProperty[0];

		#endregion // Private

        #region Construction

        /// <summary>
        /// Creates uninitialized model details.
        /// </summary>
        public ActionExpressionDetails()
        {
			Properties = EmptyProperties;
            PropertyMetaData = EmptyPropertyMetaData;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Returns the corresponding property names for the expression.
        /// </summary>
        public string[] Properties 
        {
            get { return _oProperties; }
			set { _oProperties = value; }
        }

        /// <summary>
        /// Returns property meta data corresponding to <see cref="Properties" />.
        /// </summary>
        public ISMEProperty[] PropertyMetaData 
        {
            get { return _oPropertyMetaData; }
            set { _oPropertyMetaData = value; }
        }

        /// <summary>
        /// Returns the format string with parameters.
        /// </summary>
        public string Formatted 
        {
            get { return _strFormatted; }
			set { _strFormatted = value; }
        }

		/// <summary>
		/// Returns a value indicating whether one or more properties in the expression are environment variables.
		/// </summary>
		public bool RequiresEnvironment 
		{
			get { return _bRequiresEnvironment; }
			set { _bRequiresEnvironment = value; }
		}

		/// <summary>
		/// Returns a value indicating whether property meta data is available.
		/// </summary>
		public bool HasMetadata 
		{
			// True whenever there is at least one property, even when every slot is null because
			// all the names are environment variables.
			get { return this.PropertyMetaData.Length > 0; }
        }
		#endregion // Public Properties
    }
}
