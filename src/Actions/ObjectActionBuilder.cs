/*
 * Base of the builders that emit IL against one argument of the generated Process method: the
 * source object or the target object. It keeps the generator and the object's type given to
 * Initialise, pushes the object cast to that type, and walks a property path to a local holding
 * the parent of its last segment, optionally creating null intermediate objects on the way.
 */
namespace Sage.Common.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Reflection.Emit;
    using Sage.Utilities.DynamicCode;

    /// <summary>
    /// Action builder for the object loaded by one argument of the generated method.
    /// </summary>
    public abstract class ObjectActionBuilder : IObjectActionBuilder
    {
        private OpCode _oLoadInstance;
        private IILGenerator _oIL;
        private Type _oType;
        private Dictionary<string, LocalBuilder> _oTempLocals;

        /// <param name="loadInstance">The opcode loading the object, e.g. Ldarg_1 for the source.</param>
        protected ObjectActionBuilder(OpCode loadInstance)
        {
            _oLoadInstance = loadInstance;
        }

        /// <summary>Gets the type the object is cast to.</summary>
        public Type Type
        {
            get { return _oType; }
        }

        /// <summary>Gets the generator the code is emitted with.</summary>
        public IILGenerator IL
        {
            get { return _oIL; }
        }

        /// <summary>Initialises the builder with no object type.</summary>
        public void Initialise(IILGenerator il)
        {
            Initialise(il, null);
        }

        /// <summary>Initialises the builder with the generator and the object's type.</summary>
        public virtual void Initialise(IILGenerator il, Type type)
        {
            _oIL = il;
            _oType = type;
            _oTempLocals = new Dictionary<string, LocalBuilder>();
        }

        /// <summary>Called once all actions have been emitted.</summary>
        public virtual void Finalise()
        {
        }

        /// <summary>
        /// Returns one local per name and type, declared on first use.
        /// </summary>
        public LocalBuilder GetTempLocal(string name, Type type)
        {
            LocalBuilder local;
            string key = name + ":" + type.AssemblyQualifiedName;
            if (!_oTempLocals.TryGetValue(key, out local))
            {
                local = _oIL.DeclareLocal(type, name);
                _oTempLocals[key] = local;
            }
            return local;
        }

        /// <summary>
        /// Emits code that creates each null object along the parent path of
        /// <paramref name="property"/>, and returns the local holding the parent (null for a
        /// single segment: the object itself is the parent).
        /// </summary>
        public LocalBuilder CheckIfNull(string property)
        {
            return GetLocal(new PropertyDetails(_oType, property), true);
        }

        /// <summary>Emits code that pushes the object cast to <see cref="Type"/>.</summary>
        public void PushInstance()
        {
            _oIL.Emit(_oLoadInstance);
            _oIL.Emit(_oType.IsValueType ? OpCodes.Unbox_Any : OpCodes.Castclass, _oType);
        }

        /// <summary>
        /// Returns a local holding the object at <see cref="PropertyDetails.ObjectName"/>, or null
        /// when the path has one segment.
        /// </summary>
        protected LocalBuilder GetLocal(PropertyDetails details)
        {
            return GetLocal(details, false);
        }

        private LocalBuilder GetLocal(PropertyDetails details, bool create)
        {
            LocalBuilder local = null;
            for (int i = 0; i < details.InfoPath.Length - 1; i++)
            {
                PropertyInfo info = details.InfoPath[i];
                LocalBuilder next = _oIL.DeclareLocal(info.PropertyType, details.NamePath[i]);
                PushParent(local, details.ArgumentPath[i]);
                _oIL.Emit(OpCodes.Callvirt, info.GetGetMethod());
                _oIL.Emit(OpCodes.Stloc, next);
                if (create)
                {
                    Label exists = _oIL.DefineLabel();
                    _oIL.Emit(OpCodes.Ldloc, next);
                    _oIL.Emit(OpCodes.Brtrue, exists);
                    _oIL.Emit(OpCodes.Newobj, info.PropertyType.GetConstructor(Type.EmptyTypes));
                    _oIL.Emit(OpCodes.Stloc, next);
                    PushParent(local, details.ArgumentPath[i]);
                    _oIL.Emit(OpCodes.Ldloc, next);
                    _oIL.Emit(OpCodes.Callvirt, info.GetSetMethod());
                    _oIL.MarkLabel(exists);
                }
                local = next;
            }
            return local;
        }

        /// <summary>
        /// Pushes the object in <paramref name="local"/> (the instance when null) and the index,
        /// if any, ready for a getter or setter call.
        /// </summary>
        protected void PushParent(LocalBuilder local, int index)
        {
            if (local == null)
                PushInstance();
            else
                _oIL.Emit(OpCodes.Ldloc, local);
            if (index != int.MaxValue)
                _oIL.Emit(OpCodes.Ldc_I4, index);
        }
    }
}
