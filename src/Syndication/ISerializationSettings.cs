/*
 * The settings and context that the generated writers and readers carry while serializing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Sage.Common.Metadata;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Settings and context passed along while entries and feeds are serialized; the generated writers
    /// and readers look Push, Pop, IsRecursiveInstance and PropertiesOnly up by name.
    /// </summary>
    public interface ISerializationSettings
    {
        CultureInfo Culture { get; }

        Stack<ProcessedEntry> Processed { get; }

        bool SkipModifiedCheck { get; }

        bool PropertiesOnly { get; set; }

        bool IsNestedType(Type type);

        bool IsRecursiveInstance(object instance, Type type);

        void Push(object instance, Type type);

        ProcessedEntry Pop();

        IObjectXmlReader GetChildReader<T>(Type componentType) where T : ObjectXmlReader, new();

        IObjectXmlWriter GetChildWriter<T>(Type componentType) where T : ObjectXmlWriter, new();
    }
}
