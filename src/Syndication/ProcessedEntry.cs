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

        public ProcessedEntry(object instance, Type type)
        {
            _oInstance = instance;
            _oType = type;
        }

        public object Instance
        {
            get { return _oInstance; }
        }

        public Type Type
        {
            get { return _oType; }
        }
    }
}
