/*
 * Fields looked up by name, with Contains to check a name before using the indexer, and
 * enumeration to visit every field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("8DE4A6CE-FE33-4a31-96CF-0ED9E9F398C5")]
  [ComVisible(true)]
  public interface IDataFields : IEnumerable<IDataField>
  {
    IDataField this[string name]{ get; }

    bool Contains(string name);
  }
}
