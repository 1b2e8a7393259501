/*
 * Gives a feed entry a set of named values fixed at runtime rather than by its class. The values
 * live in a private dictionary reached through the indexer, and every write also marks that
 * property as changed on the base entry.
 */
using Sage.Common.Syndication.Properties;
using System.Collections.Generic;
using Sage.Common.Metadata;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Defines an entry which contains properties that are defined at runtime.
    /// Such entries are typically only retrieved by applying an SData query over an
    /// <see cref="ISyndicationResource">SData resource</see>.
    /// </summary>
    public class DynamicFeedEntry : FeedEntry, IDynamicObject
    {
        #region IDynamicObject Members

        /// <summary>
        /// Returns the value associated with a specific property.
        /// </summary>
        /// <param name="propertyName">The name of a property.</param>
        /// <returns>The value of this property or null.</returns>
        public object this[string propertyName]
        {
            get
            {
                // An unknown name yields null, because TryGetValue leaves the default in value; a
                // null name throws from the dictionary.
                object value; 
                _dynamicValues.TryGetValue(propertyName,out value);
                return value;
            }

            set
            {
                _dynamicValues[propertyName] = value;
                // The property is marked changed on every set, even when the same value is written
                // again.
                SetPropertyChanged(propertyName, true);
            }
        }
        /// <summary>
        /// Keys use the dictionary's default comparison, which is ordinal and case-sensitive, so
        /// Total and total are separate properties.
        /// </summary>
        readonly IDictionary<string, object> _dynamicValues = new Dictionary<string, object>();

        #endregion // IDynamicObject Members
    }
}
