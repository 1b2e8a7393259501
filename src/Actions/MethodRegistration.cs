/*
 * Keeps a process-wide registry of public static methods from types marked with
 * MethodLibraryAttribute. Each method is indexed by its bare name and by the lowercased full type
 * name plus method name, both ignoring case. The static constructor creates the maps and registers
 * this library's own assembly before any call. Registration and lookup both lock on the bare-name
 * map.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;
using System.Reflection.Emit;
using System.Collections.Generic;
using Properties = Sage.Common.Syndication.Properties;

namespace Sage.Common.Actions
{
    static public class MethodRegistration
   {
	private static Dictionary<string, MethodInfo> _oNameToMethod;
	private static Dictionary<string, MethodInfo> _oFullNameToMethod;

        public static void Register(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
            {
                // Inherit is false, so only types that carry the attribute directly are
                // registered.
                if (type.GetCustomAttributes(typeof(MethodLibraryAttribute), false).Length > 0)
                {
                    Register(type);
                }
            }
        }

        public static void Register(Type type)
        {
            string strFullTypeName = type.FullName.ToLower();
            lock (_oNameToMethod)
            {
                foreach (MethodInfo oMethodInfo in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    // Only methods declared by this exact type are kept.
                    if (oMethodInfo.DeclaringType == type)
                    {
                        string strMethodName = oMethodInfo.Name;
                        // Keys are overwritten, so with overloads or two types sharing a method
                        // name the last one registered wins the bare name; the qualified key still
                        // tells types apart.
                        _oNameToMethod[strMethodName] = oMethodInfo;
                        _oFullNameToMethod[strFullTypeName + "." + strMethodName] = oMethodInfo;
                    }
                }
            }
        }

        public static MethodInfo GetMethod(string name)
        {
            lock (_oNameToMethod)
            {
                MethodInfo oMethod;
                // The bare name is tried first: "Format" resolves there, while a name qualified
                // with its type only matches the second map.
                if (!_oNameToMethod.TryGetValue(name, out oMethod))
                {
                    if (!_oFullNameToMethod.TryGetValue(name, out oMethod))
                        throw new ArgumentException(String.Format(Properties.Resources.ErrorMethodNotFound, name));
                }
                return oMethod;
            }
        }

        static  MethodRegistration()
        {
            // Invariant, case-insensitive comparers make "FORMAT" and "format" the same key.
            _oNameToMethod = new Dictionary<string, MethodInfo>(StringComparer.InvariantCultureIgnoreCase);
            _oFullNameToMethod = new Dictionary<string, MethodInfo>(StringComparer.InvariantCultureIgnoreCase);
            Register(typeof(MethodRegistration).Assembly);
        }
    }
}
