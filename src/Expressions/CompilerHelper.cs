/*
 * Emits IL through an IILGenerator that pushes either a method argument or a 32-bit integer
 * constant onto the evaluation stack. Each helper picks the dedicated opcode that has the value
 * built in where one exists, and falls back to the general opcode with an explicit operand
 * otherwise.
 */
using System.Reflection.Emit;
using Sage.Utilities.DynamicCode;

namespace Sage.Common.Expressions
{
	internal static class CompilerHelper
	{
		public static void LoadParameter(IILGenerator il, int argIndex) {
			switch ( argIndex ) {
				case 0:
					il.Emit(OpCodes.Ldarg_0);
					break;
				case 1:
					il.Emit(OpCodes.Ldarg_1);
					break;
				case 2:
					il.Emit(OpCodes.Ldarg_2);
					break;
				case 3:
					il.Emit(OpCodes.Ldarg_3);
					break;
				default:
					// Indexes from 4 upward take the general Ldarg opcode; below short.MaxValue
					// the operand is passed as a 16-bit value.
					if ( argIndex < short.MaxValue )
						il.Emit(OpCodes.Ldarg, (short)argIndex);
					else
						il.Emit(OpCodes.Ldarg, argIndex);
					break;
			}
		}

		public static void LoadConstant(IILGenerator il, int value) {
			switch ( value ) {
				case 0:
					il.Emit(OpCodes.Ldc_I4_0);
					break;
				case 1:
					il.Emit(OpCodes.Ldc_I4_1);
					break;
				case 2:
					il.Emit(OpCodes.Ldc_I4_2);
					break;
				case 3:
					il.Emit(OpCodes.Ldc_I4_3);
					break;
				case 4:
					il.Emit(OpCodes.Ldc_I4_4);
					break;
				case 5:
					il.Emit(OpCodes.Ldc_I4_5);
					break;
				case 6:
					il.Emit(OpCodes.Ldc_I4_6);
					break;
				case 7:
					il.Emit(OpCodes.Ldc_I4_7);
					break;
				case 8:
					il.Emit(OpCodes.Ldc_I4_8);
					break;
				// Negative values and values above 8 are pushed by Ldc_I4 with a full 32-bit
				// operand, so -1 and 9 both end up here.
				default:
					il.Emit(OpCodes.Ldc_I4, value);
					break;
			}
		}
	}
}
