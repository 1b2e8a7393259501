/*
 * Function registry that allows overloads: a name with a parameter type array selects one
 * function, while a name alone returns every function of that name as an array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("22F45BD9-4840-42ac-BB9C-3FAFE442B6D0")]
  [ComVisible(true)]
  public interface IFunctions: IEnumerable<IFunction>
  {
    IFunction this[string name, Type[] paramTypes]{ get; }

    IFunction[] this[string name]{ get; }

    bool Contains(string name, Type[] paramTypes);

    bool Contains(string name);
  }
}
