/*
 * A named, typed value visible to expressions; Value has a setter, while ReadOnly reports whether
 * writes are meant to be accepted.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("870575A5-7F3F-4749-837C-03BBF19D46EB")]
  [ComVisible(true)]
  public interface IDataField
  {
    string Name { get; }

    Type Type { get; }

    object Value { get; set; }

    bool ReadOnly { get; }

    string Description { get; }
  }
}
