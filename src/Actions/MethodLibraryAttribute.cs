namespace Sage.Common.Actions
{
    using System;

    /// <summary>
    /// Attribute for designating a class as being a method library.
    /// </summary>
    /// <remarks>
    /// This attribute is simply for semantic purposes, registration of actions is consistent
    /// with the rest of the framework.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class)]
    public class MethodLibraryAttribute : Attribute
    {
    }
}
