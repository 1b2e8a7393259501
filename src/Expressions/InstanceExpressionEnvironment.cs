/*
 * Exposes the public instance properties of a wrapped object as expression fields, looked up by
 * name without regard to case. A field wrapper is created on the first request for a name and
 * cached after that. Reading or writing a wrapper's Value invokes the property's getter or setter
 * on the wrapped instance through reflection, so it always sees live values. Enumeration walks the
 * properties of the instance's runtime type through the same cached indexer. Functions is not
 * implemented and throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Sage.Common.Expressions
{
	/// <summary>
	/// Expression environment that gets its information from a backing object, which is itself
	/// an object whose properties are the variables exposed to the expression
	/// </summary>
	public class InstanceExpressionEnvironment : IExpressionEnvironment, IDataFields, IEnumerable<IDataField>
	{
		private object _oInstance;
		private Dictionary<string, DataField> _oNameToField;

		/// <summary>
		/// IgnoreCase lets "amount" resolve to a property named Amount, matching the
		/// case-insensitive comparer on the cache.
		/// </summary>
		private static BindingFlags DefaultBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase;

		/// <summary>IDataField that is defined by properties on an instance object</summary>
		private class DataField : IDataField
		{
			private object _oInstance;
			private PropertyInfo _oProperty;

			public DataField(object instance, PropertyInfo property) {
				this._oInstance = instance;
				this._oProperty = property;
			}

			string IDataField.Name {
				get { return _oProperty.Name; }
			}

			Type IDataField.Type {
				get { return _oProperty.PropertyType; }
			}

			object IDataField.Value {
				get { return _oProperty.GetGetMethod().Invoke(_oInstance, null); }
				set { _oProperty.GetSetMethod().Invoke(_oInstance, new object[] { value }); }
			}

			bool IDataField.ReadOnly {
				// ReadOnly is true exactly when there is no public setter, which is when the Value
				// setter has no method to invoke.
				get { return ( _oProperty.GetSetMethod() == null ); }
			}

			string IDataField.Description {
				get {
					// Uses the first DescriptionAttribute, including inherited ones, and returns
					// an empty string when there is none.
					System.ComponentModel.DescriptionAttribute[] aAttributes =
						(System.ComponentModel.DescriptionAttribute[])_oProperty.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), true);
					if ( aAttributes.Length > 0 )
						return aAttributes[0].Description;
					return String.Empty;
				}
			}
		}


		public InstanceExpressionEnvironment(object instance) {
			_oInstance = instance;
			_oNameToField = new Dictionary<string, DataField>(StringComparer.InvariantCultureIgnoreCase);
		}


		IDataFields IExpressionEnvironment.Fields {
			get { return this; }
		}

		IFunctions IExpressionEnvironment.Functions {
			get { throw new NotImplementedException(); }
		}


		IDataField IDataFields.this[string name] {
			get {
				DataField oDataField;
				if ( !_oNameToField.TryGetValue(name, out oDataField) ) {
					// On a cache miss the property is resolved on the instance's runtime type. An
					// unknown name is still wrapped and cached, with a null property, so Contains
					// is the call that tests whether a field exists.
					oDataField = new DataField(_oInstance, _oInstance.GetType().GetProperty(name, DefaultBindingFlags));
					// Because the comparer ignores case, "Amount" and "AMOUNT" share one cache
					// entry.
					_oNameToField[name] = oDataField;
				}
				return oDataField;
			}
		}

		bool IDataFields.Contains(string name) {
			return ( _oInstance.GetType().GetProperty(name, DefaultBindingFlags) != null );
		}


		IEnumerator<IDataField> IEnumerable<IDataField>.GetEnumerator() {
			PropertyInfo[] aProperties = _oInstance.GetType().GetProperties(DefaultBindingFlags);
			foreach ( PropertyInfo oProperty in aProperties ) {
				yield return ( this as IDataFields )[oProperty.Name];
			}
		}

		/// <summary>
		/// The non-generic enumerator repeats the generic one, so both yield the same cached
		/// wrappers.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator() {
			PropertyInfo[] aProperties = _oInstance.GetType().GetProperties(DefaultBindingFlags);
			foreach ( PropertyInfo oProperty in aProperties ) {
				yield return ( this as IDataFields )[oProperty.Name];
			}
		}
	}
}
