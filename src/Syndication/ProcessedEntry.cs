/*
 * An instance on the stack of objects being serialized, with the type it is written as.
 */
using System;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// An instance on the stack of objects being serialized, with the type it is written as.
    /// </summary>
    public class ProcessedEntry
    {
        private readonly object _oInstance;
        private readonly Type _oType;

        /// <summary>Creates an entry for the instance written as the type.</summary>
        public ProcessedEntry(object instance, Type type)
        {
            _oInstance = instance;
            _oType = type;
        }

        /// <summary>Gets the instance.</summary>
        public object Instance
        {
            get { return _oInstance; }
        }

        /// <summary>Gets the type the instance is written as.</summary>
        public Type Type
        {
            get { return _oType; }
        }
    }
}
