/*
 * The context expressions run in: the data fields they read and the functions they can call.
 */
using System.Runtime.InteropServices;

namespace Sage.Common.Expressions
{
  [Guid("A15F950D-0122-4f14-9FA3-7FF12991F572")]
  [ComVisible(true)]
  public interface IExpressionEnvironment
  {
    IDataFields Fields{ get; }
    IFunctions Functions { get; }
  }
}
