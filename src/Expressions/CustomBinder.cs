using System;
using System.Reflection;
using System.Globalization;

namespace Sage.Common.Expressions
{
	/// <summary>
	/// Custom binder that allows conversion from Int32 to Enum types.
	/// </summary>
	internal class CustomBinder : Binder
	{
		/// <summary>Default binder used to delegate binding to</summary>
		private Binder _oDefaultBinder;

		/// <summary>Singleton instance</summary>
		private static CustomBinder _oCurrent = new CustomBinder();

		/// <summary>Primitive .NET types, ordered by how much precision they represent</summary>
		private static Type[] _oSignedPrimitiveTypes = new Type[] {
			typeof(SByte), typeof(Int16), typeof(Int32), typeof(Int64), typeof(Single), typeof(Double), typeof(Decimal) };

		/// <summary>Primitive .NET types, ordered by how much precision they represent</summary>
		private static Type[] _oUnsignedPrimitiveTypes = new Type[] {
			typeof(Byte), typeof(UInt16), typeof(UInt32), typeof(UInt64) };



		/// <summary>Singleton instance of this type</summary>
		public static CustomBinder Current {
			get { return _oCurrent; }
		}


		private CustomBinder() {
			_oDefaultBinder = Type.DefaultBinder;
		}


		public override FieldInfo BindToField(BindingFlags bindingAttr, FieldInfo[] match, object value, CultureInfo culture) {
			return _oDefaultBinder.BindToField(bindingAttr, match, value, culture);
		}

		public override MethodBase BindToMethod(BindingFlags bindingAttr, MethodBase[] match, ref object[] args, ParameterModifier[] modifiers, CultureInfo culture, string[] names, out object state) {
			return _oDefaultBinder.BindToMethod(bindingAttr, match, ref args, modifiers, culture, names, out state);
		}

		public override object ChangeType(object value, Type type, CultureInfo culture) {

			// Null and DBNull always get converted to the new Type automatically
			if ( value == null || value == DBNull.Value ) {
				if ( type.IsValueType )
					return Activator.CreateInstance(type);
				return null;
			}

			// Check if the value is already compatible
			Type valueType = value.GetType();
			if ( type.IsAssignableFrom(valueType) )
				return value;

			// Check if either type is an enum.  If the value is an int, it's assumed to be the underlying value
			// of the enum.  If the value is a string, it's assumed to be the name of one of the enum values.
			if ( type.IsEnum ) {
				if ( valueType == typeof(Int32) || valueType == typeof(String) ) {
					try {
						return Enum.Parse(type, value.ToString(), false);
					}
					catch ( ArgumentException ) {
						throw new ExpressionUndefinedException("'" + value.ToString() + "' is not a valid value for the '" + type.FullName + "' type", null);
					}
				}
			}

			// Otherwise use the default logic for getting the conversion
			try {
				return Convert.ChangeType(value, type, culture);
			}
			catch {
				throw new ExpressionTypeException("Cannot convert object of type '" + valueType.FullName + "' to '" + type.FullName + "'", null);
			}
		}

		public override void ReorderArgumentArray(ref object[] args, object state) {
			_oDefaultBinder.ReorderArgumentArray(ref args, state);
		}

		public override MethodBase SelectMethod(BindingFlags bindingAttr, MethodBase[] match, Type[] types, ParameterModifier[] modifiers) {
			MethodBase oMatch = _oDefaultBinder.SelectMethod(bindingAttr, match, types, modifiers);

			// If multiple methods match the name but not the type then the default selection logic will
			// not select the method; however we want to be able to select the first method that has the
			// same number of arguments and which arguments are CompatibleWith the passed-in types
			if ( oMatch == null ) {
				bool bTypesMatch;
				ParameterInfo[] aParameters;
				foreach ( MethodBase oMethod in match ) {
					aParameters = oMethod.GetParameters();
					if ( aParameters.Length != types.Length )
						continue;
					bTypesMatch = true;
					for ( int i = 0; i < aParameters.Length && bTypesMatch != false; i++ ) {
						if ( !CanChangeType(aParameters[i].ParameterType, types[i]) )
							bTypesMatch = false;
					}
					if ( bTypesMatch ) {
						oMatch = oMethod;
						break;
					}
				}
			}

			return oMatch;
		}

		public override PropertyInfo SelectProperty(BindingFlags bindingAttr, PropertyInfo[] match, Type returnType, Type[] indexes, ParameterModifier[] modifiers) {
			return _oDefaultBinder.SelectProperty(bindingAttr, match, returnType, indexes, modifiers);
		}


		/// <summary>Determines if an object of the given source type can be converted to the given target type</summary>
		internal static bool CanChangeType(Type target, Type source) {
			// Check if types are compatible
			if ( target.IsAssignableFrom(source) )
				return true;

			// Check if either type is an enum.  If the value is an int, it's assumed to be the underlying value
			// of the enum.  If the value is a string, it's assumed to be the name of one of the enum values.
			if ( target.IsEnum ) {
				if ( source == typeof(Int32) || source == typeof(String) ) {
					return true;
				}
			}

			// Check if types are two primitive types.  We can safely convert any primitive type to any other
			// primitive type (some rounding/truncation may happen)
			if ( target.IsPrimitive && source.IsPrimitive )
				return true;

			return false;
		}

		/// <summary>Finds the common type that can be used in an operation which compares or operates on
		/// objects of the two given types.  Returns null if there is no common operable type.</summary>
		/// <returns>The type to use for a binary operation, or null if there is no common one.</returns>
		public static Type FindCommonType(Type type1, Type type2) {
			// Quick short circuit if the types are exact matches
			if ( type1 == type2 )
				return type1;

			// Only value type values will be converted prior to an operation being called on them; reference
			// types are handed to the operation as they are
			if ( type1.IsValueType && type2.IsValueType ) {
				if ( type1.IsPrimitive && type2.IsPrimitive ) {
					int iType1Index = Array.IndexOf(_oSignedPrimitiveTypes, type1);
					bool bType1Signed = ( iType1Index != -1 );
					if ( !bType1Signed )
						iType1Index = Array.IndexOf(_oUnsignedPrimitiveTypes, type1);
					int iType2Index = Array.IndexOf(_oSignedPrimitiveTypes, type2);
					bool bType2Signed = ( iType2Index != -1 );
					if ( !bType2Signed )
						iType2Index = Array.IndexOf(_oUnsignedPrimitiveTypes, type2);
					int iMax = Math.Max(iType1Index, iType2Index);
					if ( bType1Signed || bType2Signed )
						return _oSignedPrimitiveTypes[iMax];
					return _oUnsignedPrimitiveTypes[iMax];
				}
				else {
					// No common type
					return null;
				}
			}
			else {
				if ( type1.IsAssignableFrom(type2) )
					return type1;
				if ( type2.IsAssignableFrom(type1) )
					return type2;
				if ( type1.IsEnum ) {
					if ( type2 == typeof(Int32) || type2 == typeof(String) )
						return type1;
				}
				if ( type2.IsEnum ) {
					if ( type1 == typeof(Int32) || type1 == typeof(String) )
						return type2;
				}
			}

			return typeof(Object);
		}
	}
}
