/*
 * Fixtures for the expression tests: a customer model and an environment that exposes an object's
 * properties as fields plus one function. The customer's members cover strings, numbers, dates,
 * nested objects, a self reference, an overloaded + operator, an interface-typed member and an
 * object-typed member. FunctionEnvironment serves as its own function table and as that table's
 * only function, so every successful lookup returns the same object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sage.Common.Expressions;

namespace Sage.Common.Tests.Expressions
{
    public class Money
    {
        public decimal Value { get; set; }
        /// <summary>
        /// The operator builds a new Money from the sum of both Values, so 2.5 + 1 gives 3.5 and
        /// neither operand changes; adding two Euro values also yields a plain Money.
        /// </summary>
        public static Money operator +(Money a, Money b) { return new Money { Value = a.Value + b.Value }; }
    }

    // Inherits its + operator from Money.
    public class Euro : Money { }

    public class ExprAddress { public string City { get; set; } }

    /// <summary>
    /// Boss has the same type, so member paths can chain through it; Lib is typed as an interface
    /// and Tag as object, so their static types differ from the values they hold.
    /// </summary>
    public class ExprCustomer
    {
        public string Name { get; set; }
        public int Age { get; set; }
        public double Rate { get; set; }
        public DateTime Born { get; set; }
        public ExprAddress Address { get; set; }
        public ExprCustomer Boss { get; set; }
        public Euro Price { get; set; }
        public IDisposable Lib { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// Read-only, with no setter; it gives "C1" on every instance.
        /// </summary>
        public string Code { get { return "C1"; } }

        /// <summary>
        /// Boss and Lib stay null, so paths through them reach null; Tag holds a boxed int and Name
        /// contains an apostrophe.
        /// </summary>
        public static ExprCustomer Create()
        {
            return new ExprCustomer
            {
                Name = "Ann O'Neil", Age = 42, Rate = 1.5, Born = new DateTime(1980, 5, 6),
                Address = new ExprAddress { City = "Leeds" }, Price = new Euro { Value = 2.5m }, Tag = 42
            };
        }
    }

    // The caller's environment: the customer's properties as fields, and one function Twice(int).
    public class FunctionEnvironment : IExpressionEnvironment, IFunctions, IFunction
    {
        /// <summary>
        /// Field lookup is delegated to an InstanceExpressionEnvironment over the instance passed
        /// to the constructor.
        /// </summary>
        private readonly IExpressionEnvironment _fields;

        public FunctionEnvironment(object instance) { _fields = new InstanceExpressionEnvironment(instance); }

        public IDataFields Fields { get { return _fields.Fields; } }
        public IFunctions Functions { get { return this; } }

        /// <summary>
        /// Only the name Twice with exactly one int parameter matches; any other signature throws
        /// KeyNotFoundException carrying the name instead of returning null.
        /// </summary>
        public IFunction this[string name, Type[] paramTypes]
        {
            get
            {
                if (Contains(name, paramTypes))
                    return this;
                throw new KeyNotFoundException(name);
            }
        }
        /// <summary>
        /// Gives a one-element array holding this object, or an empty array; never null.
        /// </summary>
        public IFunction[] this[string name] { get { return Contains(name) ? new IFunction[] { this } : new IFunction[0]; } }
        /// <summary>
        /// The single parameter type must be exactly typeof(int); a long or object argument type
        /// does not match.
        /// </summary>
        public bool Contains(string name, Type[] paramTypes) { return Contains(name) && paramTypes.Length == 1 && paramTypes[0] == typeof(int); }
        public bool Contains(string name) { return name == Name; }
        public IEnumerator<IFunction> GetEnumerator() { return ((IEnumerable<IFunction>)new IFunction[] { this }).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public string Name { get { return "Twice"; } }
        /// <summary>
        /// Unboxes the first argument as int and doubles it, so Twice(21) gives 42; env is ignored,
        /// and a boxed value of another type fails the unboxing cast.
        /// </summary>
        public object Invoke(IExpressionEnvironment env, params object[] parameters) { return 2 * (int)parameters[0]; }
        /// <summary>
        /// Reports int whatever argument types are passed.
        /// </summary>
        public Type CheckTypes(params Type[] paramTypes) { return typeof(int); }
        public void Reset() { }
        public string Category { get { return null; } }
        public string Description { get { return null; } }
        public string[] ParameterNames { get { return new[] { "value" }; } }
        public string[] ParameterDescriptions { get { return new[] { "value" }; } }
        public object State { get; set; }
        public RequiresMultiplePassEvaluation RequiresMultiplePassEvaluation { get { return RequiresMultiplePassEvaluation.Single; } }
        public bool ExpressionEnvironmentParameter { get { return false; } }
        public bool RawExpressionParameters { get { return false; } }
        public string[] RequiredFields { get { return new string[0]; } }
        public ISchemaDetails SchemaDetails { get { return null; } }
    }
}
