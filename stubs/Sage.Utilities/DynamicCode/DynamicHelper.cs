// Stand-in for the maker's Sage.Utilities.DynamicCode library: the shared dynamic modules that generated types live in.
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Sage.Utilities.DynamicCode
{
    public static class DynamicHelper
    {
        private static readonly object _lock = new object();
        private static ModuleBuilder _module;
        private static ModuleBuilder _transientModule;

        /// <summary>
        /// A type is transient when it lives in a collectible assembly: code that uses it must be collectible too.
        /// </summary>
        public static bool IsTransientType(Type type)
        {
            return type != null && type.IsCollectible;
        }

        /// <summary>
        /// The module for code that uses <paramref name="type"/>; null gives the default module.
        /// </summary>
        public static ModuleBuilder GetModuleBuilder(this Type type)
        {
            return GetModuleBuilder(IsTransientType(type));
        }

        public static ModuleBuilder GetModuleBuilder(bool transient)
        {
            lock (_lock)
            {
                if (transient)
                    return _transientModule ??= CreateModule("Sage.Dynamic.Transient", AssemblyBuilderAccess.RunAndCollect);
                return _module ??= CreateModule("Sage.Dynamic", AssemblyBuilderAccess.Run);
            }
        }

        private static ModuleBuilder CreateModule(string name, AssemblyBuilderAccess access)
        {
            AssemblyBuilder assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName(name), access);
            return assembly.DefineDynamicModule(name);
        }
    }
}
