// Stand-in for the maker's Sage.Utilities.DynamicCode library: the IL generator abstraction that src/ emits through.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Sage.Utilities.DynamicCode
{
    /// <summary>
    /// Emits IL into a method or constructor body; every member forwards to <see cref="ILGenerator"/>.
    /// </summary>
    public interface IILGenerator
    {
        void Emit(OpCode opcode);
        void Emit(OpCode opcode, short arg);
        void Emit(OpCode opcode, int arg);
        void Emit(OpCode opcode, long arg);
        void Emit(OpCode opcode, float arg);
        void Emit(OpCode opcode, double arg);
        void Emit(OpCode opcode, string str);
        void Emit(OpCode opcode, Type cls);
        void Emit(OpCode opcode, MethodInfo meth);
        void Emit(OpCode opcode, ConstructorInfo con);
        void Emit(OpCode opcode, LocalBuilder local);
        void Emit(OpCode opcode, Label label);
        void Emit(OpCode opcode, Label[] labels);
        void EmitCall(OpCode opcode, MethodInfo methodInfo, Type[] optionalParameterTypes);
        LocalBuilder DeclareLocal(Type localType);
        LocalBuilder DeclareLocal(Type localType, string name);
        Label DefineLabel();
        Label DefineLabel(string name);
        void MarkLabel(Label loc);
        void AddComment(string comment);
    }
}
