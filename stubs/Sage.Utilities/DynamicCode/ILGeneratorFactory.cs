// Stand-in for the maker's Sage.Utilities.DynamicCode library: hands out IILGenerators over Reflection.Emit builders.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Sage.Utilities.DynamicCode
{
    public static class ILGeneratorFactory
    {
        public static IILGenerator GetIILGenerator(MethodBuilder method, Type[] parameterTypes)
        {
            return new ILGeneratorWrapper(method.GetILGenerator());
        }

        public static IILGenerator GetIILGenerator(MethodBuilder method, Type[] parameterTypes, string[] parameterNames)
        {
            return new ILGeneratorWrapper(method.GetILGenerator());
        }

        public static IILGenerator GetIILGenerator(ConstructorBuilder constructor, Type[] parameterTypes)
        {
            return new ILGeneratorWrapper(constructor.GetILGenerator());
        }

        /// <summary>
        /// Forwards to an ILGenerator. Names of locals and labels, and comments, are not kept:
        /// a run-time dynamic assembly has no symbol writer for them.
        /// </summary>
        private sealed class ILGeneratorWrapper : IILGenerator
        {
            private readonly ILGenerator _il;

            public ILGeneratorWrapper(ILGenerator il)
            {
                _il = il;
            }

            public void Emit(OpCode opcode) { _il.Emit(opcode); }
            public void Emit(OpCode opcode, short arg) { _il.Emit(opcode, arg); }
            public void Emit(OpCode opcode, int arg) { _il.Emit(opcode, arg); }
            public void Emit(OpCode opcode, long arg) { _il.Emit(opcode, arg); }
            public void Emit(OpCode opcode, float arg) { _il.Emit(opcode, arg); }
            public void Emit(OpCode opcode, double arg) { _il.Emit(opcode, arg); }
            public void Emit(OpCode opcode, string str) { _il.Emit(opcode, str); }
            public void Emit(OpCode opcode, Type cls) { _il.Emit(opcode, cls); }
            public void Emit(OpCode opcode, MethodInfo meth) { _il.Emit(opcode, meth); }
            public void Emit(OpCode opcode, ConstructorInfo con) { _il.Emit(opcode, con); }
            public void Emit(OpCode opcode, LocalBuilder local) { _il.Emit(opcode, local); }
            public void Emit(OpCode opcode, Label label) { _il.Emit(opcode, label); }
            public void Emit(OpCode opcode, Label[] labels) { _il.Emit(opcode, labels); }

            public void EmitCall(OpCode opcode, MethodInfo methodInfo, Type[] optionalParameterTypes)
            {
                _il.EmitCall(opcode, methodInfo, optionalParameterTypes);
            }

            public LocalBuilder DeclareLocal(Type localType) { return _il.DeclareLocal(localType); }
            public LocalBuilder DeclareLocal(Type localType, string name) { return _il.DeclareLocal(localType); }
            public Label DefineLabel() { return _il.DefineLabel(); }
            public Label DefineLabel(string name) { return _il.DefineLabel(); }
            public void MarkLabel(Label loc) { _il.MarkLabel(loc); }
            public void AddComment(string comment) { }
        }
    }
}
