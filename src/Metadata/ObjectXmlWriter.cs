/*
 * Builds, at run time, a serializer class for a given CLR type by emitting IL, and caches one
 * instance per serialized type, generator class and nested flag. CreateWriter defines a dynamic
 * subclass of BaseRuntimeWriter with two methods. Its Serialize method wraps the incoming
 * settings, skips an object already being written, opens the object's element or attribute, writes
 * each included property and then closes what it opened. Its WriteNamespaces method declares the
 * xmlns attributes gathered from the type's metadata and from one level of nested object types.
 * The generator instance carries the target Type, the current IL generator and the namespace set
 * used to resolve prefixes while emitting. Its protected virtual Write* methods emit per-property
 * IL that calls non-public RuntimeObjectXmlWriter helpers found by reflection, while GetWriter and
 * InvalidateCachedWriter manage the shared cache under a lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Sage.Common.Metadata.Model;
using Sage.Common.Syndication;
using Sage.Utilities.DynamicCode;
namespace Sage.Common.Metadata
{
    /// <summary>
    /// Emits a per-type serializer. CreateWriter makes a fresh instance for every generated class,
    /// because emitting changes its Type, ILGenerator and Namespaces. Subclasses override the
    /// virtual Write* methods and the empty hooks to change the emitted IL. The generic
    /// GetWriter&lt;T&gt; overloads choose the subclass, which needs a public parameterless
    /// constructor.
    /// </summary>
    public class ObjectXmlWriter : FastXmlWriter
    {
        // Method names
        private const string WriteNamespacesMethod = "WriteNamespaces";
        /// <summary>
        /// Names of non-public RuntimeObjectXmlWriter instance methods that CreateInstance looks up
        /// by reflection and calls from the generated IL. WriteNamespacesMethod, declared just
        /// above, is instead the name given to the generated method that declares namespaces.
        /// </summary>
        private const string CheckWriteNamespacesMethod = "CheckWriteNamespaces";
        private const string IsPrologMethod = "IsProlog";

        #region MethodInfo objects
        // RuntimeXmlWriter load methods
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNilReference = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNilReference", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Used by WriteNil for Nullable&lt;T&gt; properties and closed over the underlying value
        /// type; the reference variant above it also receives the property's namespace and name.
        /// </summary>
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNilNullableValue = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNilNullableValue", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// The blob helpers take no type argument. WriteValue and WriteValueCollection test for
        /// blobs first, before the nullable and generic branches.
        /// </summary>
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteBlob = typeof(RuntimeObjectXmlWriter).GetMethod("WriteBlob", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteBlobCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteBlobCollection", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// The four value helpers cover a single value, a Nullable&lt;T&gt; value, a collection of
        /// values and a collection of nullable values. The emitting method closes each one over the
        /// declared, underlying or item type.
        /// </summary>
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteValue = typeof(RuntimeObjectXmlWriter).GetMethod("WriteValue", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableValue = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableValue", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteValueCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteValueCollection", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableValueCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableValueCollection", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// The formatted variants also receive a format string from GetFormat and the settings
        /// argument. They are chosen for numeric data only.
        /// </summary>
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteFormattedValue = typeof(RuntimeObjectXmlWriter).GetMethod("WriteFormattedValue", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteFormattedNullableValue = typeof(RuntimeObjectXmlWriter).GetMethod("WriteFormattedNullableValue", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteFormattedValueCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteFormattedValueCollection", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteFormattedNullableValueCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteFormattedNullableValueCollection", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// The simple-reference helpers receive the value as a reference. This is why WriteValue
        /// boxes a value-typed Uri or string-like property, and WriteProperties boxes a value-typed
        /// XmlValue property, before calling them.
        /// </summary>
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteSimpleReference = typeof(RuntimeObjectXmlWriter).GetMethod("WriteSimpleReference", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteSimpleReferenceCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteSimpleReferenceCollection", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// The reference helpers are generic but are closed over the concrete generator class
        /// (this.GetType()), not over the property type.
        /// </summary>
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteReference = typeof(RuntimeObjectXmlWriter).GetMethod("WriteReference", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteReferenceCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteReferenceCollection", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// The date, date-time and boolean helpers are non-generic and are called directly. Only
        /// the enum helpers are closed over the declared or underlying enum type.
        /// </summary>
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteDate = typeof(RuntimeObjectXmlWriter).GetMethod("WriteDate", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableDate = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableDate", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteDateCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteDateCollection", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableDateCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableDateCollection", BindingFlags.NonPublic | BindingFlags.Instance);

        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteDateTime = typeof(RuntimeObjectXmlWriter).GetMethod("WriteDateTime", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableDateTime = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableDateTime", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteDateTimeCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteDateTimeCollection", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableDateTimeCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableDateTimeCollection", BindingFlags.NonPublic | BindingFlags.Instance);

        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteEnum = typeof(RuntimeObjectXmlWriter).GetMethod("WriteEnum", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableEnum = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableEnum", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteEnumCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteEnumCollection", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableEnumCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableEnumCollection", BindingFlags.NonPublic | BindingFlags.Instance);

        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteBoolean = typeof(RuntimeObjectXmlWriter).GetMethod("WriteBoolean", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableBoolean = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableBoolean", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteBooleanCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteBooleanCollection", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteNullableBooleanCollection = typeof(RuntimeObjectXmlWriter).GetMethod("WriteNullableBooleanCollection", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// IsIncluded gates each non-framework property in WriteProperty. WriteDetachedPayload
        /// writes the property named by XmlDetachedPayloadAttribute.
        /// </summary>
        private static MethodInfo       _oRuntimeObjectXmlWriter_IsIncluded = typeof(RuntimeObjectXmlWriter).GetMethod("IsIncluded", BindingFlags.NonPublic | BindingFlags.Instance);
        private static MethodInfo       _oRuntimeObjectXmlWriter_WriteDetachedPayload = typeof(RuntimeObjectXmlWriter).GetMethod("WriteDetachedPayload", BindingFlags.NonPublic | BindingFlags.Instance);
        
        // XmlWriter methods
        private static MethodInfo       _oXmlWriter_WriteStartElement = typeof(XmlWriter).GetMethod("WriteStartElement", new Type[] { typeof(string), typeof(string), typeof(string) });

        // InclusionNode methods
        private static MethodInfo       _oInclusionNode_GetChildNode = typeof(InclusionNode).GetMethod("GetChild", new Type[] { typeof(string) });            

        // String methods
        private static MethodInfo       _oString_IsNullOrEmpty = typeof(String).GetMethod("IsNullOrEmpty", BindingFlags.Public | BindingFlags.Static);

        // SerializationSettings properties / methods
        internal static ConstructorInfo     _oSerializationSettings_Constructor = typeof(SerializationSettings).GetConstructor(new Type[] { typeof(ISerializationSettings) });
        /// <summary>
        /// Settings members used by the generated Serialize method. The constructor wraps the
        /// caller's settings in a new SerializationSettings, and Push and Pop bracket the object
        /// being written. IsRecursiveInstance stops re-entry, and the PropertiesOnly accessors let
        /// a caller suppress the enclosing element for one level.
        /// </summary>
        internal static MethodInfo          _oSerializationSettings_Push = typeof(ISerializationSettings).GetMethod("Push");
        internal static MethodInfo          _oSerializationSettings_Pop = typeof(ISerializationSettings).GetMethod("Pop");
        internal static MethodInfo          _oSerializationSettings_IsRecursiveInstance = typeof(ISerializationSettings).GetMethod("IsRecursiveInstance");
        internal static MethodInfo          _oSerializationSettings_get_PropertiesOnly = typeof(ISerializationSettings).GetProperty("PropertiesOnly").GetGetMethod();
        internal static MethodInfo          _oSerializationSettings_set_PropertiesOnly = typeof(ISerializationSettings).GetProperty("PropertiesOnly").GetSetMethod();

        // IPropertyContainer methods
        internal static MethodInfo          _oIPropertyContainer_IsModified = typeof(IPropertyContainer).GetMethod("IsModified");

        #endregion

        #region Delegate cache

        /// <summary>
        /// Cache key for generated writers. Two keys match only when the serialized type, the
        /// generator class and the nested flag all agree. A type therefore gets separate writers
        /// for nested and non-nested use, since CreateInstance and WriteProperties emit different
        /// IL in the two cases.
        /// </summary>
        private class TypeKey
        {
            #region Data
            private Type                _oType;
            private Type                _oXmlWriter;
            private bool                _bIsNested;
            #endregion

            #region Construction
            /// <summary>
            /// The settings object is not kept. Only the nested flag derived from it takes part in
            /// equality, and null settings count as not nested.
            /// </summary>
            public TypeKey(Type type, Type xmlWriter, ISerializationSettings settings)
            {
                _oType      = type;
                _oXmlWriter = xmlWriter;
                _bIsNested  = (settings != null) ? settings.IsNestedType(_oType) : false;
            }
            #endregion

            #region Properties
            public Type Type
            {
                get
                {
                    return _oType;
                }
            }
            #endregion

            #region Object overrides
            /// <summary>
            /// Compares field values, so a newly built key finds the entry cached under an earlier,
            /// equal key.
            /// </summary>
            public override bool Equals(object obj)
            {
                TypeKey oKey = obj as TypeKey;
                if (oKey != null)
                {
                    return ((oKey._oType == _oType) &&
                            (oKey._oXmlWriter == _oXmlWriter) &&
                            (oKey._bIsNested == _bIsNested));
                }
                // For an argument that is not a TypeKey this is reference equality, which can
                // never be true, so such objects never match a key.
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                // XOR of the three field hashes, consistent with Equals. Calling GetHashCode on a
                // null type or writer type throws, so both must be set.
                int iHash = _oType.GetHashCode() ^ _oXmlWriter.GetHashCode() ^ _bIsNested.GetHashCode();
                return iHash;
            }
            #endregion
        }

        /// <summary>
        /// Shared across all threads and generator classes. Every access in this class locks on the
        /// dictionary itself. A missing writer is generated while that lock is held, so only one
        /// type is generated at a time.
        /// </summary>
        private static Dictionary<TypeKey, IObjectXmlWriter> _oTypeToWriter = new Dictionary<TypeKey, IObjectXmlWriter>();
        #endregion
        #region Data
        // Variables
        private Type                                _oType;
        /// <summary>
        /// Namespace set read by LookupPrefix while IL is emitted. CreateInstance and
        /// WriteProperties reassign it to the current type's metadata namespaces, so the prefix
        /// embedded in each instruction depends on which type in the hierarchy was being processed.
        /// </summary>
        private XmlNamespaceManager                 _oNamespaces;        
        #endregion

        #region Construction
        /// <summary>
        /// Parameterless so that GetWriter&lt;T&gt; and CreateWriter&lt;T&gt; can build generator
        /// instances through the new() constraint.
        /// </summary>
        public ObjectXmlWriter()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The serialized type, set by CreateWriter before any IL is emitted. CreateInstance uses
        /// it for the nested check, and WriteProperties reads its XmlValue and XmlDetachedPayload
        /// attributes.
        /// </summary>
        public Type Type
        {
            get
            {
                return _oType;
            }
            set
            {
                _oType = value;
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply another namespace set. LookupPrefix reads the backing
        /// field directly, not this property.
        /// </summary>
        public virtual XmlNamespaceManager Namespaces
        {
            get
            {
                return _oNamespaces;
            }
            set
            {
                _oNamespaces = value;
            }
        }

        /// <summary>
        /// Parent type of every generated class. The emitted IL calls RuntimeObjectXmlWriter
        /// methods on the generated instance, so an override needs to return a type derived from it
        /// that still declares those methods.
        /// </summary>
        protected virtual Type BaseRuntimeWriter
        {
            get
            {
                return typeof(RuntimeObjectXmlWriter);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Uses ObjectXmlWriter itself as the generator and null settings, which selects the
        /// non-nested writer.
        /// </summary>
        public static IObjectXmlWriter GetWriter(Type type)
        {
            return ObjectXmlWriter.GetWriter<ObjectXmlWriter>(type);
        }

        public static IObjectXmlWriter GetWriter(Type type, ISerializationSettings settings)
        {
            return ObjectXmlWriter.GetWriter<ObjectXmlWriter>(type, settings);
        }

        /// <summary>
        /// Passing null settings selects the cache entry for the non-nested case.
        /// </summary>
        public static IObjectXmlWriter GetWriter<T>(Type type) where T : ObjectXmlWriter, new()
        {
            return ObjectXmlWriter.GetWriter<T>(type, null);
        }

        public static IObjectXmlWriter GetWriter<T>(Type type, ISerializationSettings settings) where T : ObjectXmlWriter, new()
        {
            return ObjectXmlWriter.GetWriterWorker<T>(type, settings);
        }

        /// <summary>
        /// Installs a writer under the non-nested key, replacing any writer already cached or
        /// generated for this type and generator class.
        /// </summary>
        public static void SetWriter<T>(Type type, IObjectXmlWriter writer) where T : ObjectXmlWriter, new()
        {
            ObjectXmlWriter.SetWriter<T>(type, null, writer);
        }

        /// <summary>
        /// Stores the writer under the key built from these settings. Later GetWriter calls with
        /// equivalent settings return it instead of generating IL. A null writer is stored and then
        /// returned as it is.
        /// </summary>
        public static void SetWriter<T>(Type type, ISerializationSettings settings, IObjectXmlWriter writer) where T : ObjectXmlWriter, new()
        {
            Monitor.Enter(_oTypeToWriter);
            try
            {
                TypeKey oKey = new TypeKey(type, typeof(T), settings);
                _oTypeToWriter[oKey] = writer;
            }
            finally
            {
                Monitor.Exit(_oTypeToWriter);
            }
        }

        /// <summary>
        /// Looks up the cache under the lock and generates a writer on a miss. Generation runs
        /// while the lock is held, so a slow CreateWriter blocks other callers. If it throws,
        /// nothing is cached and the next call tries again.
        /// </summary>
        public static IObjectXmlWriter GetWriterWorker<T>(Type type, ISerializationSettings settings) where T : ObjectXmlWriter, new()
        {
            Monitor.Enter(_oTypeToWriter);
            try
            {
                TypeKey oKey = new TypeKey(type, typeof(T), settings);

                IObjectXmlWriter writer;
                if (!_oTypeToWriter.TryGetValue(oKey, out writer))
                {
                    writer = ObjectXmlWriter.CreateWriter<T>(type, settings);

                    // Cache it
                    _oTypeToWriter[oKey] = writer;
                }
                return writer;
            }
            finally
            {
                Monitor.Exit(_oTypeToWriter);
            }
        }

        /// <summary>
        /// Builds a new dynamic class for the type and returns an instance of it, without reading
        /// or filling the cache. It emits Serialize first and then WriteNamespaces, switching one
        /// generator object's ILGenerator between the two methods, and finally bakes the class with
        /// CreateType.
        /// </summary>
        public static IObjectXmlWriter CreateWriter<T>(Type type, ISerializationSettings settings) where T : ObjectXmlWriter, new()
        {
            // A fresh generator instance for each call, because the emit helpers keep their
            // working state (Type, ILGenerator, Namespaces) on it.
            ObjectXmlWriter oWriter = new T();
            ModuleBuilder moduleBuilder = DynamicHelper.GetModuleBuilder(type);
            // The GUID in "N" format (32 hex digits, no dashes) gives each generated class a
            // unique name. Regenerating a writer for the same type after InvalidateCachedWriter
            // therefore does not clash with a class already defined in that module.
            TypeBuilder typeBuilder = moduleBuilder.DefineType("ObjectXmlWriter" + (Guid.NewGuid()).ToString("N"), TypeAttributes.NotPublic, oWriter.BaseRuntimeWriter);
            // A public default constructor is required by Activator.CreateInstance at the end of
            // this method.
            typeBuilder.DefineDefaultConstructor(MethodAttributes.Public);                   

            // Serialize methods
            Type[] methodArgs = new Type[] { typeof(XmlWriter),                     // 0 - Output
                                             typeof(object),                        // 1 - Data object
                                             typeof(string),                        // 2 - Element/attrib ns
                                             typeof(string),                        // 3 - Element/attrib prefix
                                             typeof(string),                        // 4 - Element/attrib name
                                             typeof(ISerializationSettings),        // 5 - Settings
                                             typeof(InclusionNode)                  // 6 - Inclusion
            };
            // Parameter names passed to the IL generator factory, in the same order as methodArgs.
            string[] argNames = new string[] { "writer",
                                               "component",
                                               "xmlns",
                                               "prefix",
                                               "name", 
                                               "settings",
                                               "inclusionTree"
            };
            // Public and virtual so that it overrides the parent's Serialize with the same
            // signature. Argument 0 in the body is the generated instance, so each methodArgs
            // index is one lower than the Ldarg number the Push helpers use: writer is 1,
            // component 2, and so on up to inclusionTree at 7.
            MethodBuilder serializeProduct = typeBuilder.DefineMethod("Serialize",
                                                                    MethodAttributes.Public | MethodAttributes.Virtual,  // Can only be used to implement a virtual method of the parent class
                                                                    typeof(void),                                                                       // void return
                                                                    methodArgs
                                                                    );
            IILGenerator ilGenerator = ILGeneratorFactory.GetIILGenerator(serializeProduct, methodArgs, argNames);


            // Serialize method
            TypeHolder[] oTypes = MetadataManager.GetTypes(type);
            
            // Target of the recursion check, placed just before the final ret. A recursive
            // instance therefore produces no output and no Push or Pop.
            Label skipWriting = ilGenerator.DefineLabel();

            ilGenerator.AddComment("This method serializes an object of type " + type.ToString());

            // Save the Type for later
            oWriter.Type = type;

            // Set the IL generator
            oWriter.ILGenerator = ilGenerator;

            // Save the ISerializationSettings package in a local
            LocalBuilder settingsLocal = ilGenerator.DeclareLocal(typeof(ISerializationSettings));

            // Emits new SerializationSettings(settings) and stores it in settingsLocal, so the
            // recursion check, Push and Pop below all go to this wrapper.
            oWriter.PushSettings();
            ilGenerator.Emit(OpCodes.Newobj, ObjectXmlWriter._oSerializationSettings_Constructor);
            ilGenerator.Emit(OpCodes.Castclass, typeof(ISerializationSettings));
            ilGenerator.Emit(OpCodes.Stloc, settingsLocal);

            // ***** check recursion *****
            ilGenerator.Emit(OpCodes.Ldloc, settingsLocal);
            // Passes the component and the serialized type to IsRecursiveInstance on the wrapper;
            // a true result jumps to skipWriting.
            oWriter.PushObject();
            oWriter.PushTypeArg(type);
            ilGenerator.Emit(OpCodes.Callvirt, _oSerializationSettings_IsRecursiveInstance);
            ilGenerator.Emit(OpCodes.Brtrue, skipWriting);            
            // ***************************

            // Save the ISerializationSettings object
            ilGenerator.Emit(OpCodes.Ldloc, settingsLocal);
            // Registers the component and the type with the wrapper before the body is written;
            // the matching Pop comes after the body.
            oWriter.PushObject();
            oWriter.PushTypeArg(type);
            ilGenerator.Emit(OpCodes.Callvirt, _oSerializationSettings_Push);            

            // Create the instance
            // NOTE: Ideally this should be done immediately before calling LoadOnSerialize.  But this instance is used in the switch statement that determines valid namespaces
            //       So it has to be done outside of that lexical scope
            oWriter.CreateInstance(oTypes, settings);
            
            // Restore the ISerializationSettings object
            ilGenerator.Emit(OpCodes.Ldloc, settingsLocal);
            // Pop returns a value, which is discarded so that the evaluation stack is empty at
            // ret.
            ilGenerator.Emit(OpCodes.Callvirt, _oSerializationSettings_Pop);
            ilGenerator.Emit(OpCodes.Pop);            

            ilGenerator.MarkLabel(skipWriting);

            ilGenerator.Emit(OpCodes.Ret);

            // WriteNamespaces
            XmlNamespaceManager oNamespaces = new XmlNamespaceManager(new NameTable());
            // Collects prefix-to-namespace mappings from every type in the hierarchy and, one
            // level deep, from referenced object types, for the WriteNamespaces body emitted
            // below.
            ObjectXmlWriter.AddNamespaces(oNamespaces, oTypes, true);            

            if (oNamespaces != null)
            {
                // WriteNamespaces receives only the output writer. Its body comes from the
                // attribute-writing calls below, made while ILGenerator points at this method.
                Type[] writeNamespacesArgs = new Type[] { typeof(XmlWriter) };          // 0 - Output writer
                MethodBuilder writeNamespaces = typeBuilder.DefineMethod(ObjectXmlWriter.WriteNamespacesMethod,
                                                                        MethodAttributes.Public | MethodAttributes.Virtual,  // Can only be used to implement a virtual method of the parent class
                                                                        typeof(void),                                                                       // void return
                                                                        writeNamespacesArgs
                                                                        );
                // Pointing ILGenerator at the new method is what sends the following write calls
                // into WriteNamespaces instead of Serialize.
                ilGenerator = ILGeneratorFactory.GetIILGenerator(writeNamespaces, methodArgs);

                // Set the IL generator
                oWriter.ILGenerator = ilGenerator;

                // Get the namespaces used on the object
                foreach (KeyValuePair<string, string> oImport in oNamespaces.GetNamespacesInScope(XmlNamespaceScope.ExcludeXml))
                {
                    // Mappings whose namespace URI is empty are skipped. An empty prefix becomes a
                    // default xmlns declaration, and any other prefix becomes xmlns:prefix; for
                    // example, prefix "crm" yields an xmlns:crm attribute.
                    if (!string.IsNullOrEmpty(oImport.Value))
                    {
                        if (string.IsNullOrEmpty(oImport.Key))
                        {
                            // Default namespace
                            oWriter.WriteAttributeString("xmlns", null, oImport.Value);
                        }
                        else
                        {
                            oWriter.WriteAttributeString("xmlns", oImport.Key, null, oImport.Value);
                        }
                    }
                }                

                // Ends WriteNamespaces; nothing else is emitted into it.
                ilGenerator.Emit(OpCodes.Ret);
            }

            // CreateType finishes the class. After this point only the returned instance is used,
            // and the builders take no more IL.
            return (IObjectXmlWriter)Activator.CreateInstance(typeBuilder.CreateType());
        }

        /// <summary>
        /// Starts a fresh visited set, so duplicates are filtered only within one writer's
        /// namespace collection.
        /// </summary>
        private static void AddNamespaces(XmlNamespaceManager namespaces, TypeHolder[] types, bool canRecurse)
        {
            Dictionary<string, bool> processed = new Dictionary<string, bool>();
            ObjectXmlWriter.AddNamespacesWorker(processed, namespaces, types, canRecurse);
        }

        /// <summary>
        /// Walks the given type holders and adds each metadata type's in-scope namespaces once.
        /// When canRecurse is true it also visits the metadata of object-valued properties, passing
        /// false so the walk stops after one level.
        /// </summary>
        private static void AddNamespacesWorker(Dictionary<string, bool> processed, XmlNamespaceManager namespaces, TypeHolder[] types, bool canRecurse)
        {            
            // Namespaces are located on the meta data type element not the type itself
            foreach (TypeHolder holder in types)
            {
                // The visited key is the metadata namespace and name joined by a colon, or the
                // name alone when the namespace is null. For example, namespace "urn:a" and name
                // "Item" give "urn:a:Item". A type reached again, directly or through a property,
                // is skipped.
                string processedKey = holder.Metadata.Namespace;
                if (processedKey != null)
                {
                    processedKey += ":";
                }
                else
                {
                    processedKey = string.Empty;
                }
                processedKey += holder.Metadata.Name;
                if (!processed.ContainsKey(processedKey))
                {
                    processed[processedKey] = true;

                    // Get all the namespaces out of the meta data
                    foreach (KeyValuePair<string, string> oImport in holder.Metadata.Namespaces.GetNamespacesInScope(XmlNamespaceScope.ExcludeXml))
                    {
                        // The first mapping seen for a prefix wins. A later type that binds the
                        // same prefix to another URI does not replace it.
                        if (!namespaces.HasNamespace(oImport.Key))
                        {
                            namespaces.AddNamespace(oImport.Key, oImport.Value);
                        }
                    }

                    // Recursion is only requested from AddNamespaces; nested calls pass false.
                    if (canRecurse)
                    {
                        // Need to iterate over properties to pickup namespaces from nested types
                        foreach (PropertyHolder prop in holder)
                        {
                            // Only interested if the type is an XmlArrayItem or nested object - if so look at the collection item type
                            ISMERuntimeObjectProperty objectProperty = prop.Property as ISMERuntimeObjectProperty;
                            // Only valid properties backed by runtime object metadata are
                            // followed, so plain reflection properties add no nested namespaces.
                            if (objectProperty != null && prop.IsValid)
                            {
                                // Recurse on the nested type
                                Type itemType;
                                // For a collection, the item type decides whether to recurse, so a
                                // list of lines recurses into the line type rather than into the
                                // list type.
                                if (TypeInfoHelper.IsCollectionType(prop))
                                {
                                    itemType = TypeInfoHelper.GetItemType(prop);
                                }
                                else
                                {
                                    itemType = prop.PropertyType;
                                }

                                // Only object (reference) types are visited. Because canRecurse is
                                // false here, that type's own object properties are not followed.
                                if (TypeInfoHelper.IsReferenceType(itemType))
                                {                                
                                    ObjectXmlWriter.AddNamespacesWorker(processed, namespaces, MetadataManager.GetTypes(itemType), false);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every cached writer for the type, whatever generator class or nested flag it was
        /// cached under, so the next GetWriter generates it again.
        /// </summary>
        internal static void InvalidateCachedWriter(Type type)
        {
            lock (_oTypeToWriter)
            {
                // Iterates over a copy of the keys, because removing from a Dictionary while
                // enumerating it throws InvalidOperationException.
                foreach (TypeKey typeKey in new List<TypeKey>(_oTypeToWriter.Keys))
                {
                    if (typeKey.Type == type)
                    {
                        _oTypeToWriter.Remove(typeKey);
                    }
                }
            }
        }

        /******************************************************************/

        #region IL Code Generation Helpers

        #region PushObject

        protected void PushObject()
        {
            // Object is always the second arg
            ILGenerator.Emit(OpCodes.Ldarg_2);
        }
        #endregion

        #region PushNamespace
        /// <summary>
        /// The Push helpers load Serialize's arguments onto the evaluation stack. Each number is
        /// one above its methodArgs index because argument 0 is the generated instance. They apply
        /// only while emitting Serialize, since WriteNamespaces has a single argument.
        /// </summary>
        protected void PushNamespace()
        {
            ILGenerator.Emit(OpCodes.Ldarg_3);
        }

        protected void PushPrefix()
        {
            ILGenerator.Emit(OpCodes.Ldarg, 4);
        }

        protected void PushName()
        {
            ILGenerator.Emit(OpCodes.Ldarg, 5);
        }

        protected void PushSettings()
        {
            ILGenerator.Emit(OpCodes.Ldarg, 6);
        }

        protected void PushInclusionTree()
        {
            ILGenerator.Emit(OpCodes.Ldarg, 7);
        }

        /// <summary>
        /// Resolves the prefix now, at emit time, and embeds it as a constant string. It embeds
        /// null when the namespace has no prefix in the current Namespaces. Changing the namespace
        /// set later does not affect code already emitted.
        /// </summary>
        protected void PushPrefix(string ns)
        {
            string prefix = LookupPrefix(ns);
            if (prefix != null)
            {
                ILGenerator.Emit(OpCodes.Ldstr, prefix);
            }
            else
            {
                ILGenerator.Emit(OpCodes.Ldnull);
            }
        }

        /// <summary>
        /// Embeds the property's namespace as a constant, or null so the runtime helper sees no
        /// namespace.
        /// </summary>
        protected void PushNamespace(PropertyHolder property)
        {
            if (property.Namespace != null)
            {
                ILGenerator.Emit(OpCodes.Ldstr, property.Namespace);
            }
            else
            {
                ILGenerator.Emit(OpCodes.Ldnull);
            }
        }

        protected void PushName(PropertyHolder property)
        {
            ILGenerator.Emit(OpCodes.Ldstr, property.Name);
        }
        #endregion

        #region PushFormat
        /// <summary>
        /// Embeds the format string that GetFormat computes for this property as a constant.
        /// </summary>
        protected void PushFormat(PropertyHolder property)
        {
            ILGenerator.Emit(OpCodes.Ldstr, GetFormat(property));
        }
        #endregion

        #region PushValue
        /// <summary>
        /// Leaves the property value on the stack. It loads the component argument, then appends
        /// the holder's own getter IL.
        /// </summary>
        protected void PushValue(PropertyHolder property)
        {
            PushObject();            
            property.EmitGetValue(ILGenerator);
        }
        #endregion        
        #endregion

        #region WriteNil
        /// <summary>
        /// Emits a nil-marker call only for properties that can hold null: collections,
        /// Nullable&lt;T&gt;, Uri and string-like types. Other value types emit nothing. Callers
        /// invoke it right after opening the element and before writing the value.
        /// </summary>
        protected virtual void WriteNil(PropertyHolder property)
        {
            if (TypeInfoHelper.IsCollectionType(property) || TypeInfoHelper.IsNullableType(property) || TypeInfoHelper.IsUriType(property) || TypeInfoHelper.IsStringType(property))
            {
                PushThis();
                PushWriter();

                PushValue(property);                
                // Nullable values go to the generic helper closed over the underlying type. The
                // other cases also pass the property's namespace and name and use the reference
                // helper.
                if (TypeInfoHelper.IsNullableType(property))
                {
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNilNullableValue.MakeGenericMethod(new Type[] { TypeInfoHelper.GetUnderlyingType(property) }));
                }
                else
                {
                    PushNamespace(property);
                    PushName(property);
                    ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlWriter_WriteNilReference);
                }
            }
        }

        // A collection is marked nil only on its container element; without one there is nothing to mark.
        private void WriteCollectionNil(PropertyHolder property)
        {
            if (ObjectXmlWriter.GetCollectionContainerName(property) != null)
            {
                WriteNil(property);
            }
        }
        #endregion

        #region WriteValueElement        
        /// <summary>
        /// Writes start, nil marker, value and end. If a subclass's WriteStartElement returns
        /// false, the whole element is left out, including its end tag.
        /// </summary>
        protected virtual void WriteValueElement(PropertyHolder property)
        {
            if (WriteStartElement(property))
            {
                // Write nils
                WriteNil(property);

                // Write the value
                WriteValue(property);
                
                WriteEndElement(property);
            }
        }

        /// <summary>
        /// Attributes get no nil marker; only the value is written between start and end.
        /// </summary>
        protected virtual void WriteValueAttribute(PropertyHolder property)
        {
            if (WriteStartAttribute(property))
            {
                // Write the value
                WriteValue(property);
                
                WriteEndAttribute(property);
            }
        }

        /// <summary>
        /// The stack before the call is this, writer, value. Checks run in the order blob,
        /// Nullable&lt;T&gt;, Uri or string, then the generic WriteValue&lt;T&gt; closed over the
        /// declared property type, so a blob property never reaches the generic branch.
        /// </summary>
        protected virtual void WriteValue(PropertyHolder property)
        {
            PushThis();
            PushWriter();
            PushValue(property);

            if (TypeInfoHelper.IsBlobType(property))
            {
                // Blob
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteBlob);
            }
            else if (TypeInfoHelper.IsNullableType(property))
            {
                // Nullable
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableValue.MakeGenericMethod(new Type[] { TypeInfoHelper.GetUnderlyingType(property) }));
            }
            else if (TypeInfoHelper.IsUriType(property) || TypeInfoHelper.IsStringType(property))
            {
                // Pass as a simple reference
                if (property.UnderlyingPropertyType.IsValueType)
                {
                    // Boxes only when the underlying property type is a value type, since the
                    // simple-reference helper expects a reference.
                    ILGenerator.Emit(OpCodes.Box, property.UnderlyingPropertyType);
                }
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteSimpleReference);
            }
            else
            {
                // Normal value
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteValue.MakeGenericMethod(new Type[] { property.PropertyType }));
            }
        }

        /// <summary>
        /// Emits a call with this, writer, collection value, item prefix, item namespace and item
        /// element name, choosing the helper by item type in the order blob, Nullable&lt;T&gt;, Uri
        /// or string, other. A wrapper element and its nil marker appear only when a container name
        /// exists.
        /// </summary>
        protected virtual void WriteValueCollection(PropertyHolder property, ISerializationSettings settings)
        {
            if (WriteStartCollection(property))
            {
                // Write nils & namespace
                WriteCollectionNil(property);
                
                PushThis();
                PushWriter();
                PushValue(property);

                // Pushes the prefix and namespace for the items and returns the item name, whose
                // Name is pushed next so the argument order matches the runtime helper.
                XmlQualifiedName itemName = PushCollectionPrefixAndNamespace(property, settings);
                Type itemType = TypeInfoHelper.GetItemType(property);

                // Now the name of the collection item elements
                ILGenerator.Emit(OpCodes.Ldstr, itemName.Name);

                if (TypeInfoHelper.IsBlobType(itemType))
                {
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteBlobCollection);
                }
                else if (TypeInfoHelper.IsNullableType(itemType))
                {
                    // Nullable collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableValueCollection.MakeGenericMethod(new Type[] { TypeInfoHelper.GetUnderlyingType(itemType) }));
                }
                else if (TypeInfoHelper.IsUriType(itemType) || TypeInfoHelper.IsStringType(itemType))
                {
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteSimpleReferenceCollection);
                }
                else
                {
                    // Normal value collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteValueCollection.MakeGenericMethod(new Type[] { itemType }));
                }

                WriteEndCollection(property);
            }
        }

        /// <summary>
        /// Items without a namespace of their own inherit the container property's namespace and
        /// prefix. For example, an XmlArrayItem with ElementName "line" and no namespace, on a
        /// property in namespace N, pushes N's prefix and then N.
        /// </summary>
        private XmlQualifiedName PushCollectionPrefixAndNamespace(PropertyHolder property, ISerializationSettings settings)
        {
            XmlQualifiedName itemName = ObjectXmlWriter.GetCollectionItemName(property, settings);
            if (string.IsNullOrEmpty(itemName.Namespace))
            {
                // If no qualification on the item name get the namespace from the container
                PushPrefix(property.Namespace);
                PushNamespace(property);
            }
            else
            {
                // An explicit item namespace is embedded as a constant, with its prefix looked up
                // in the current Namespaces. If that namespace has no prefix there, a null prefix
                // is passed.
                PushPrefix(itemName.Namespace);
                ILGenerator.Emit(OpCodes.Ldstr, itemName.Namespace);
            }
            return itemName;
        }
        #endregion        

        #region WriteFormattedValueElement
        /// <summary>
        /// Same shape as WriteValueElement but for numeric data, which goes through the
        /// format-aware helpers.
        /// </summary>
        protected virtual void WriteFormattedValueElement(PropertyHolder property)
        {
            if (WriteStartElement(property))
            {
                // Write nil
                WriteNil(property);

                // Write the value
                WriteFormattedValue(property);
                
                WriteEndElement(property);
            }
        }

        protected virtual void WriteFormattedValueAttribute(PropertyHolder property)
        {
            if (WriteStartAttribute(property))
            {
                // Write the value
                WriteFormattedValue(property);
                
                WriteEndAttribute(property);
            }
        }

        /// <summary>
        /// The stack before the call is this, writer, value, format string and the settings
        /// argument. The format is fixed when the writer is generated, while the settings are the
        /// ones passed to each Serialize call.
        /// </summary>
        protected virtual void WriteFormattedValue(PropertyHolder property)
        {
            PushThis();
            PushWriter();
            PushValue(property);
            PushFormat(property);
            PushSettings();

            if (TypeInfoHelper.IsNullableType(property))
            {
                // Nullable
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteFormattedNullableValue.MakeGenericMethod(new Type[] { TypeInfoHelper.GetUnderlyingType(property) }));
            }
            else
            {
                // Normal value
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteFormattedValue.MakeGenericMethod(new Type[] { property.PropertyType }));
            }
        }

        /// <summary>
        /// Uses a fixed-point format with the metadata's number of decimal places: 2 gives "F2" and
        /// 0 gives "F0". A negative count gives the general format "G".
        /// </summary>
        protected virtual string GetFormat(PropertyHolder property)
        {
            int nrOfDigits = TypeInfoHelper.GetNumberOfDecimalPlaces(property);
            return nrOfDigits >= 0 ? string.Format("F{0}", nrOfDigits) : "G";
        }

        /// <summary>
        /// Like WriteValueCollection, but format and settings are pushed after the value and before
        /// the item prefix, namespace and name. Only nullable and plain numeric item types are told
        /// apart.
        /// </summary>
        protected virtual void WriteFormattedValueCollection(PropertyHolder property, ISerializationSettings settings)
        {
            if (WriteStartCollection(property))
            {
                // Write nils & namespace
                WriteCollectionNil(property);
                
                PushThis();
                PushWriter();
                PushValue(property);
                PushFormat(property);
                PushSettings();

                XmlQualifiedName itemName = PushCollectionPrefixAndNamespace(property, settings);
                Type itemType = TypeInfoHelper.GetItemType(property);
                                
                // Now the name of the collection item elements
                ILGenerator.Emit(OpCodes.Ldstr, itemName.Name);
                
                if (TypeInfoHelper.IsNullableType(itemType))
                {
                    // Nullable collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteFormattedNullableValueCollection.MakeGenericMethod(new Type[] { TypeInfoHelper.GetUnderlyingType(itemType) }));
                }
                else
                {
                    // Normal value collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteFormattedValueCollection.MakeGenericMethod(new Type[] { itemType }));
                }
                
                WriteEndCollection(property);
            }
        }
        #endregion        

        #region WriteReference        
        /// <summary>
        /// Writes a nested object through the runtime helper, passing this, writer, value, prefix,
        /// namespace, element name, settings and inclusion node. No element is opened here; the
        /// element name goes to the helper instead.
        /// </summary>
        protected virtual void WriteReference(PropertyHolder property, ISerializationSettings settings, LocalBuilder inclusionTreeLocal)
        {
            PushThis();
            PushWriter();
            PushValue(property);
            
            PushPrefix(property.Namespace);
            PushNamespace(property);
            PushName(property);
            PushSettings();
            // Uses the child inclusion node computed in WriteProperty when one is given. When it
            // is null, as for framework-namespace properties, it falls back to the inclusion tree
            // passed to Serialize.
            if (inclusionTreeLocal != null)
            {
                ILGenerator.Emit(OpCodes.Ldloc, inclusionTreeLocal);
            }
            else
            {
                PushInclusionTree();
            }
            // Closed over the generator's runtime class, so a subclass generator's type is passed
            // on to the runtime call.
            ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteReference.MakeGenericMethod(new Type[] { this.GetType() }));
        }

        /// <summary>
        /// Loads the detached payload by calling the property getter on the component, with
        /// callvirt for a virtual getter and call otherwise. It then passes settings and the
        /// inclusion node in the same way as WriteReference.
        /// </summary>
        private void WriteDetachedPayload(PropertyInfo detachedPayloadProperty, LocalBuilder inclusionTreeLocal)
        {
            PushThis();
            PushWriter();
            PushObject();
            ILGenerator.Emit(detachedPayloadProperty.GetGetMethod().IsVirtual ? OpCodes.Callvirt : OpCodes.Call, detachedPayloadProperty.GetGetMethod());
            PushSettings();

            if (inclusionTreeLocal != null)
            {
                ILGenerator.Emit(OpCodes.Ldloc, inclusionTreeLocal);
            }
            else
            {
                PushInclusionTree();
            }
            ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteDetachedPayload.MakeGenericMethod(new Type[] { this.GetType() }));
        }

        /// <summary>
        /// Same argument layout as WriteValueCollection, with settings and the inclusion node added
        /// at the end. The item helper is closed over the generator class rather than the item
        /// type.
        /// </summary>
        protected virtual void WriteReferenceCollection(PropertyHolder property, ISerializationSettings settings, LocalBuilder inclusionTreeLocal)
        {
            if (WriteStartCollection(property))
            {
                // Write nils & namespace
                WriteCollectionNil(property);
                
                PushThis();
                PushWriter();
                PushValue(property);

                XmlQualifiedName itemName = PushCollectionPrefixAndNamespace(property, settings);
                Type itemType = TypeInfoHelper.GetItemType(property);

                // Now the name of the collection item elements
                ILGenerator.Emit(OpCodes.Ldstr, itemName.Name);

                // The settings and inclusion arguments follow the item name, matching the runtime
                // helper's parameter order.
                PushSettings();
                if (inclusionTreeLocal != null)
                {
                    ILGenerator.Emit(OpCodes.Ldloc, inclusionTreeLocal);
                }
                else
                {
                    PushInclusionTree();
                }
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteReferenceCollection.MakeGenericMethod(new Type[] { this.GetType() }));
                WriteEndCollection(property);
            }
        }
        #endregion

        #region WriteDate
        /// <summary>
        /// Date, date-time, enum and boolean properties follow the same start, nil, value, end
        /// pattern as plain values, each with its own runtime helpers.
        /// </summary>
        protected virtual void WriteDateElement(PropertyHolder property)
        {
            if (WriteStartElement(property))
            {
                WriteNil(property);
                WriteDate(property);                
                WriteEndElement(property);
            }
        }

        /// <summary>
        /// The date attribute closes with the parameterless WriteEndAttribute, so an override of
        /// WriteEndAttribute(PropertyHolder) is not called on this path.
        /// </summary>
        protected virtual void WriteDateAttribute(PropertyHolder property)
        {
            if (WriteStartAttribute(property))
            {
                WriteDate(property);
                
                WriteEndAttribute();
            }
        }

        /// <summary>
        /// The stack is this, writer, value. Nullable properties use the nullable helper, and
        /// neither helper is generic.
        /// </summary>
        protected virtual void WriteDate(PropertyHolder property)
        {
            PushThis();
            PushWriter();
            PushValue(property);

            if (TypeInfoHelper.IsNullableType(property))
            {
                // Nullable
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableDate);
            }
            else
            {
                // Normal value
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteDate);
            }
        }

        /// <summary>
        /// Item dispatch chooses only between the nullable and plain date helpers. Item naming and
        /// namespace come from GetCollectionItemName through PushCollectionPrefixAndNamespace.
        /// </summary>
        protected virtual void WriteDateCollection(PropertyHolder property, ISerializationSettings settings)
        {
            if (WriteStartCollection(property))
            {
                WriteCollectionNil(property);
                PushThis();
                PushWriter();
                PushValue(property);

                XmlQualifiedName itemName = PushCollectionPrefixAndNamespace(property, settings);
                Type itemType = TypeInfoHelper.GetItemType(property);
                
                // Now the name of the collection item elements
                ILGenerator.Emit(OpCodes.Ldstr, itemName.Name);

                if (TypeInfoHelper.IsNullableType(itemType))
                {
                    // Nullable collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableDateCollection);
                }
                else
                {
                    // Normal value collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteDateCollection);
                }
                WriteEndCollection(property);
            }
        }
        #endregion

        #region WriteDateTime
        protected virtual void WriteDateTimeElement(PropertyHolder property)
        {
            if (WriteStartElement(property))
            {
                WriteNil(property);
                WriteDateTime(property);
                
                WriteEndElement(property);
            }
        }

        /// <summary>
        /// Like the date attribute, this closes with the parameterless WriteEndAttribute, bypassing
        /// the PropertyHolder overload.
        /// </summary>
        protected virtual void WriteDateTimeAttribute(PropertyHolder property)
        {
            if (WriteStartAttribute(property))
            {
                WriteDateTime(property);
                
                WriteEndAttribute();
            }
        }

        /// <summary>
        /// The stack is this, writer, value; the choice between the nullable and plain date-time
        /// helpers is made at emit time from the property type.
        /// </summary>
        protected virtual void WriteDateTime(PropertyHolder property)
        {
            PushThis();
            PushWriter();
            PushValue(property);

            if (TypeInfoHelper.IsNullableType(property))
            {
                // Nullable
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableDateTime);
            }
            else
            {
                // Normal value
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteDateTime);
            }
        }

        /// <summary>
        /// Same wrapper and item-naming rules as the other collection writers; only the date-time
        /// helpers differ.
        /// </summary>
        protected virtual void WriteDateTimeCollection(PropertyHolder property, ISerializationSettings settings)
        {
            if (WriteStartCollection(property))
            {
                WriteCollectionNil(property);
                PushThis();
                PushWriter();
                PushValue(property);
                
                XmlQualifiedName itemName = PushCollectionPrefixAndNamespace(property, settings);
                Type itemType = TypeInfoHelper.GetItemType(property);

                // Now the name of the collection item elements
                ILGenerator.Emit(OpCodes.Ldstr, itemName.Name);
                
                if (TypeInfoHelper.IsNullableType(itemType))
                {
                    // Nullable collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableDateTimeCollection);
                }
                else
                {
                    // Normal value collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteDateTimeCollection);            
                }
                WriteEndCollection(property);
            }
        }               
        #endregion

        #region WriteEnum
        protected virtual void WriteEnumElement(PropertyHolder property)
        {
            if (WriteStartElement(property))
            {
                WriteNil(property);
                WriteEnum(property);

                WriteEndElement(property);
            }
        }

        protected virtual void WriteEnumAttribute(PropertyHolder property)
        {
            if (WriteStartAttribute(property))
            {
                // Write the value
                WriteEnum(property);
                
                WriteEndAttribute(property);
            }
        }

        /// <summary>
        /// The enum helpers are closed over the underlying enum type for Nullable&lt;T&gt;
        /// properties and over the declared type otherwise.
        /// </summary>
        protected virtual void WriteEnum(PropertyHolder property)
        {
            PushThis();
            PushWriter();
            PushValue(property);

            if (TypeInfoHelper.IsNullableType(property))
            {
                // Nullable
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableEnum.MakeGenericMethod(new Type[] { TypeInfoHelper.GetUnderlyingType(property) }));
            }
            else
            {
                // Normal value
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteEnum.MakeGenericMethod(new Type[] { property.PropertyType }));
            }
        }

        /// <summary>
        /// Nullable enum items close the nullable collection helper over the underlying enum type,
        /// and other items close the plain one over the item type.
        /// </summary>
        protected virtual void WriteEnumCollection(PropertyHolder property, ISerializationSettings settings)
        {
            if (WriteStartCollection(property))
            {
                WriteCollectionNil(property);
                PushThis();
                PushWriter();
                PushValue(property);
                
                XmlQualifiedName itemName = PushCollectionPrefixAndNamespace(property, settings);
                Type itemType = TypeInfoHelper.GetItemType(property);
                
                // Now the name of the collection item elements
                ILGenerator.Emit(OpCodes.Ldstr, itemName.Name);
                
                if (TypeInfoHelper.IsNullableType(itemType))
                {
                    // Nullable collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableEnumCollection.MakeGenericMethod(new Type[] { TypeInfoHelper.GetUnderlyingType(itemType) }));
                }
                else
                {
                    // Normal value collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteEnumCollection.MakeGenericMethod(new Type[] { itemType }));
                }
                WriteEndCollection(property);
            }
        }
        #endregion

        #region WriteBool
        protected virtual void WriteBooleanElement(PropertyHolder property)
        {
            if (WriteStartElement(property))
            {
                WriteNil(property);
                WriteBoolean(property);

                WriteEndElement(property);
            }
        }

        protected virtual void WriteBooleanAttribute(PropertyHolder property)
        {
            if (WriteStartAttribute(property))
            {
                // Write the value
                WriteBoolean(property);
                
                WriteEndAttribute(property);
            }
        }

        /// <summary>
        /// The boolean helpers are non-generic, so only the nullable test decides which one is
        /// called.
        /// </summary>
        protected virtual void WriteBoolean(PropertyHolder property)
        {
            PushThis();
            PushWriter();
            PushValue(property);

            if (TypeInfoHelper.IsNullableType(property))
            {
                // Nullable
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableBoolean);
            }
            else
            {
                // Normal value
                ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteBoolean);
            }
        }

        /// <summary>
        /// Same pattern as the date collections, choosing between the nullable and plain boolean
        /// collection helpers.
        /// </summary>
        protected virtual void WriteBooleanCollection(PropertyHolder property, ISerializationSettings settings)
        {
            if (WriteStartCollection(property))
            {
                WriteCollectionNil(property);
                PushThis();
                PushWriter();
                PushValue(property);
                
                XmlQualifiedName itemName = PushCollectionPrefixAndNamespace(property, settings);
                Type itemType = TypeInfoHelper.GetItemType(property);
                
                // Now the name of the collection item elements
                ILGenerator.Emit(OpCodes.Ldstr, itemName.Name);
                
                if (TypeInfoHelper.IsNullableType(itemType))
                {
                    // Nullable collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteNullableBooleanCollection);
                }
                else
                {
                    // Normal value collection
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteBooleanCollection);            
                }
                WriteEndCollection(property);
            }
        }
        #endregion

        #region WriteStartElement
        /// <summary>
        /// Opens the property's element with the prefix resolved from the current Namespaces and
        /// returns true, so the caller writes the content and the end. An override that returns
        /// false makes the caller emit nothing for the property.
        /// </summary>
        protected virtual bool WriteStartElement(PropertyHolder property)
        {
            string prefix = LookupPrefix(property.Namespace);
            WriteStartElement(prefix, property.Name, property.Namespace);
            return true;
        }
        #endregion

        #region WriteEndElement
        /// <summary>
        /// Virtual counterpart of WriteStartElement(PropertyHolder). Overrides of the two need to
        /// stay paired so that start and end tags balance.
        /// </summary>
        protected virtual void WriteEndElement(PropertyHolder property)
        {
            WriteEndElement();
        }
        #endregion

        #region WriteStartCollection
        /// <summary>
        /// Opens a wrapper element only when GetCollectionContainerName finds one. The prefix comes
        /// from the property's namespace, while the element uses the container's namespace. It
        /// returns true either way, so items are written even when there is no wrapper.
        /// </summary>
        protected virtual bool WriteStartCollection(PropertyHolder property)
        {
            XmlQualifiedName containerName = GetCollectionContainerName(property);
            if (containerName != null)
            {
                string prefix = LookupPrefix(property.Namespace);
                WriteStartElement(prefix, containerName.Name, containerName.Namespace);
            }
            return true;
        }
        #endregion

        #region WriteEndCollection
        /// <summary>
        /// Recomputes the container name to mirror WriteStartCollection; the two must agree or an
        /// end tag would have no matching start.
        /// </summary>
        protected virtual void WriteEndCollection(PropertyHolder property)
        {
            if(GetCollectionContainerName(property) != null)
            {
                WriteEndElement();
            }
        }
        #endregion

        #region GetCollectionContainerName
        /// <summary>
        /// Decides whether a collection gets a wrapper element. Any XmlElementAttribute means items
        /// are written directly and null is returned. Otherwise the name defaults to the metadata
        /// property's name and namespace, replaced by XmlArray's ElementName and Namespace when an
        /// ElementName is set. An empty resulting name also gives null.
        /// </summary>
        public static XmlQualifiedName GetCollectionContainerName(PropertyHolder property)
        {
            // If XmlElementAttribute is present the do not use the ContainerName
            XmlElementAttribute[] oElemAtts = property.GetCustomAttributes<XmlElementAttribute>();
            // An XmlElementAttribute removes the wrapper even when it names no element.
            bool bUsesDefaultCollection = (oElemAtts.Length == 0);
            if (bUsesDefaultCollection)
            {
                // Uses property.Property, the underlying metadata, rather than the holder's own
                // Name and Namespace.
                XmlQualifiedName name = new XmlQualifiedName(property.Property.Name, property.Property.Namespace);
                XmlArrayAttribute[] oArrayAtts = property.GetCustomAttributes<XmlArrayAttribute>();                   
                // Only the first XmlArrayAttribute is consulted.
                if (oArrayAtts.Length > 0 && !string.IsNullOrEmpty(oArrayAtts[0].ElementName))
                {
                    name = new XmlQualifiedName(oArrayAtts[0].ElementName, oArrayAtts[0].Namespace);
                }
                else if (oElemAtts.Length > 0 && !string.IsNullOrEmpty(oElemAtts[0].ElementName))
                {
                    name = new XmlQualifiedName(oElemAtts[0].ElementName, oElemAtts[0].Namespace);
                }                                                    
            
                if (name != null && !string.IsNullOrEmpty(name.Name))
                {
                    return name;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Chooses the item element name in this order: the first XmlArrayItem with an ElementName;
        /// for Nullable items, the underlying type's name; for collections without a wrapper, the
        /// nested type's metadata name or else the property's own name; "blob" for blob data; then
        /// the item type's XmlType name or its plain CLR name.
        /// </summary>
        public static XmlQualifiedName GetCollectionItemName(PropertyHolder property, ISerializationSettings settings)
        {
            Type itemType = TypeInfoHelper.GetItemType(property);

            // If XmlArrayItem return it
            foreach (XmlArrayItemAttribute oArrayItem in property.GetCustomAttributes<XmlArrayItemAttribute>())
            {
                if (!string.IsNullOrEmpty(oArrayItem.ElementName))
                {
                    return new XmlQualifiedName(oArrayItem.ElementName, oArrayItem.Namespace);
                }
                else if (oArrayItem.Type != null)
                {
                    // An XmlArrayItem with a Type but no ElementName replaces the item type used
                    // by the later rules. A later XmlArrayItem with an ElementName still wins.
                    itemType = oArrayItem.Type;
                }
            }

            // Check for nullable type
            if (TypeInfoHelper.IsNullableType(itemType))
            {
                // Items of int?, for example, are named "Int32" with an empty namespace, before
                // the wrapper rules are considered.
                return new XmlQualifiedName(TypeInfoHelper.GetUnderlyingType(itemType).Name, string.Empty);
            }

            // If collection container name is not set the use the namespace of the containing element
            if (ObjectXmlWriter.GetCollectionContainerName(property) == null)
            {
                // Without a wrapper, the items stand in for the property itself. A type that the
                // settings treat as nested uses its own metadata name and namespace; anything else
                // repeats the property's name and namespace on every item.
                if (settings != null && settings.IsNestedType(itemType))
                {
                    ISMEProperty metadata = MetadataManager.GetMetadata(itemType);
                    return new XmlQualifiedName(metadata.Name, metadata.Namespace);
                }
                else
                {
                    return new XmlQualifiedName(property.Name, property.Namespace);
                }
            }

            // A blob property, or an array whose items are blobs, names its items "blob" in the
            // property's namespace.
            if (TypeInfoHelper.IsBlobType(property) || (TypeInfoHelper.IsArrayType(property) && TypeInfoHelper.IsBlobType(TypeInfoHelper.GetItemType(property))))
            {
                return new XmlQualifiedName("blob", property.Namespace);
            }
            else
            {
                // XmlTypeAttribute is read only from the item type itself (inherit is false).
                // Without a TypeName, the CLR short name is used with no namespace, so
                // List<string> items with no attributes become "String".
                XmlTypeAttribute oXmlTypeAtt = (XmlTypeAttribute)Attribute.GetCustomAttribute(itemType, typeof(XmlTypeAttribute), false);
                if (oXmlTypeAtt != null && !string.IsNullOrEmpty(oXmlTypeAtt.TypeName))
                {
                    return new XmlQualifiedName(oXmlTypeAtt.TypeName, oXmlTypeAtt.Namespace);                        
                }
                else
                {
                    return new XmlQualifiedName(itemType.Name, string.Empty);
                }                   
            }
        }
        #endregion

        #region WriteStartAttribute        
        /// <summary>
        /// Attribute counterpart of WriteStartElement(PropertyHolder), with the same prefix lookup
        /// and the same rule that returning true means the attribute is written.
        /// </summary>
        protected virtual bool WriteStartAttribute(PropertyHolder property)
        {
            string prefix = LookupPrefix(property.Namespace);
            WriteStartAttribute(prefix, property.Name, property.Namespace);
            return true;
        }
        #endregion

        #region WriteEndAttribute        
        protected virtual void WriteEndAttribute(PropertyHolder property)
        {
            WriteEndAttribute();
        }
        #endregion        

        #region LookupPrefix
        /// <summary>
        /// Resolves against whichever namespace set is currently assigned and returns null for an
        /// unmapped namespace. If no set has been assigned yet, the call throws
        /// NullReferenceException, so Namespaces must be set before any prefix is requested.
        /// </summary>
        public override string LookupPrefix(string ns)
        {
            return _oNamespaces.LookupPrefix(ns);
        }
        #endregion

        #region LoadOnSerialize                
        /// <summary>
        /// Emits the body that runs between Push and Pop. It decides at run time whether to open
        /// the object's own element or attribute, writes all properties, then closes what it
        /// opened. The metadata comes from the last entry of types, and its namespaces are used for
        /// prefixes until WriteProperties switches them.
        /// </summary>
        private void CreateInstance(TypeHolder[] types, ISerializationSettings settings)
        {
            ISMERuntimeObjectProperty metaData = types[types.Length - 1].Metadata;

            Namespaces = metaData.Namespaces;            

            Label skipNames = ILGenerator.DefineLabel();
            Label useNames = ILGenerator.DefineLabel();
            Label done = ILGenerator.DefineLabel();

            // propertiesOnly records that this call skipped the start element, so the matching end
            // is skipped too. It is set only on the properties-only path.
            LocalBuilder propertiesOnlyLocal = ILGenerator.DeclareLocal(typeof(bool));

            // IF settings != null and settings.PropertiesOnly THEN
            //      propertiesOnly = true;
            //      settings.PropertiesOnly = false;
            // ELSE 
            //     Write start element
            // ENDIF

            PushSettings();
            // When the settings argument is null, the code goes straight to writing the element at
            // useNames.
            ILGenerator.Emit(OpCodes.Brfalse_S, useNames);

            // Peek at properties only setting
            PushSettings();
            ILGenerator.Emit(OpCodes.Callvirt, _oSerializationSettings_get_PropertiesOnly);
            ILGenerator.Emit(OpCodes.Brfalse_S, useNames);

            // Save this setting in a local var
            ILGenerator.Emit(OpCodes.Ldc_I4_1);
            ILGenerator.Emit(OpCodes.Stloc, propertiesOnlyLocal);

            // Reset the PropertiesOnly flag
            PushSettings();
            // Clears PropertiesOnly before any property is written, so the flag applies to one
            // level and does not carry over to objects written later with the same settings
            // object.
            ILGenerator.Emit(OpCodes.Ldc_I4_0);
            ILGenerator.Emit(OpCodes.Callvirt, _oSerializationSettings_set_PropertiesOnly);

            ILGenerator.Emit(OpCodes.Br_S, skipNames);
            
            ILGenerator.MarkLabel(useNames);
            
            // The nested status is decided at emit time from the build settings, matching the
            // TypeKey flag. Nested writers embed the metadata namespace and skip group elements
            // and some framework properties.
            bool isNested = settings != null && settings.IsNestedType(_oType);
            if (metaData.IsAttribute)
            {
                // Metadata marked as an attribute opens an attribute named from that metadata
                // instead of an element; no namespace declarations are written in this case.
                WriteStartAttribute(new ReflectionPropertyHolder(metaData));
            }
            else
            {            
                // Calls IsProlog on the output writer once and keeps the result. It is used to
                // pick the fallback namespace and is also passed to CheckWriteNamespaces after the
                // element is opened.
                LocalBuilder canWriteNameSpaces = ILGenerator.DeclareLocal(typeof(bool), "isProlog");
                PushThis();
                PushWriter();
                ILGenerator.Emit(OpCodes.Call, typeof(RuntimeObjectXmlWriter).GetMethod(ObjectXmlWriter.IsPrologMethod, BindingFlags.NonPublic | BindingFlags.Instance));
                ILGenerator.Emit(OpCodes.Stloc, canWriteNameSpaces);

                // Builds the stack for XmlWriter.WriteStartElement(prefix, localName, ns): the
                // writer, the prefix argument, then the name and namespace computed below.
                PushWriter();
                PushPrefix();

                // Calculate the element name
                Label nameProcessed = ILGenerator.DefineLabel("NameProcessed");
                Label defaultName = ILGenerator.DefineLabel("DefaultName");
                // The element name is the name argument when it is not null or empty, otherwise
                // the metadata name. For example, name "" with metadata named "Contact" gives a
                // Contact element.
                PushName();
                ILGenerator.Emit(OpCodes.Call, _oString_IsNullOrEmpty);
                ILGenerator.Emit(OpCodes.Brtrue_S, defaultName);
                PushName();
                ILGenerator.Emit(OpCodes.Br_S, nameProcessed);
                ILGenerator.MarkLabel(defaultName);
                ILGenerator.Emit(OpCodes.Ldstr, metaData.Name);
                ILGenerator.MarkLabel(nameProcessed);
            
                // Calculate the namespace - Do not include namespaces for recursive settings
                if (isNested)
                {
                    // Nested writers ignore the namespace argument and use the metadata namespace,
                    // or null when the metadata has none.
                    if (metaData.Namespace == null)
                    {                            
                        ILGenerator.Emit(OpCodes.Ldnull);
                    }
                    else
                    {
                        ILGenerator.Emit(OpCodes.Ldstr, metaData.Namespace);
                    }
                }
                else
                {
                    // Non-nested writers use the namespace argument as given, unless it is null,
                    // which is handled just below.
                    PushNamespace();
                    if (metaData.Namespace != null)
                    {
                        // The root element is started in the type's namespace, which WriteNamespaces declares
                        Label namespaceProcessed = ILGenerator.DefineLabel("NamespaceProcessed");
                        // Dup keeps a copy for the test. A non-null argument stays, and a null
                        // argument stays too unless isProlog is true, in which case it is popped
                        // and replaced by the metadata namespace.
                        ILGenerator.Emit(OpCodes.Dup);
                        ILGenerator.Emit(OpCodes.Brtrue_S, namespaceProcessed);
                        ILGenerator.Emit(OpCodes.Ldloc, canWriteNameSpaces);
                        ILGenerator.Emit(OpCodes.Brfalse_S, namespaceProcessed);
                        ILGenerator.Emit(OpCodes.Pop);
                        ILGenerator.Emit(OpCodes.Ldstr, metaData.Namespace);
                        ILGenerator.MarkLabel(namespaceProcessed);
                    }
                }

                // Write the element
                ILGenerator.Emit(OpCodes.Callvirt, _oXmlWriter_WriteStartElement);

                // Write the namespaces
                PushThis();
                PushWriter();
                ILGenerator.Emit(OpCodes.Ldloc, canWriteNameSpaces);
                // Once the element is open, passes the writer and isProlog to the runtime helper
                // that decides whether to write the namespace declarations.
                ILGenerator.Emit(OpCodes.Call, typeof(RuntimeObjectXmlWriter).GetMethod(ObjectXmlWriter.CheckWriteNamespacesMethod, BindingFlags.NonPublic | BindingFlags.Instance));
            }

            // The properties-only path and the normal path meet here.
            ILGenerator.MarkLabel(skipNames);

            // Write properties
            WriteProperties(types, isNested, settings);

            // End the element if not only properties
            ILGenerator.Emit(OpCodes.Ldloc, propertiesOnlyLocal);
            // Skips the end when the start was skipped, so the output stays balanced with whatever
            // element the caller opened.
            ILGenerator.Emit(OpCodes.Brtrue_S, done);
            
            // The same metadata test as at the start decides whether an attribute or an element is
            // closed.
            if (metaData.IsAttribute)
            {
                WriteEndAttribute(new ReflectionPropertyHolder(metaData));
            }
            else
            {
                WriteEndElement();
            }
            
            ILGenerator.MarkLabel(done);
        }

        // writes properties 1) for the specified object type 2) groups objects placed in a csop property grouper
        private void WriteProperties(TypeHolder[] types, bool isNested, ISerializationSettings settings)
        {
            // Only the first XmlValueAttribute is used, inherited ones included. When it names a
            // property, the element pass writes only that property's value and no other element
            // properties, while attributes are still written in pass 0.
            PropertyInfo valueProperty = null;
            object[] oValueAtts = _oType.GetCustomAttributes(typeof(XmlValueAttribute), true);
            foreach (XmlValueAttribute oValueAtt in oValueAtts)
            {
                valueProperty = _oType.GetProperty(oValueAtt.Property);
                break;
            }

            // Same lookup for XmlDetachedPayloadAttribute. The type that declares that property is
            // then written through WriteDetachedPayload instead of through its individual
            // properties.
            PropertyInfo detachedPayloadProperty = null;
            object[] oDetachedPayloadAtts = _oType.GetCustomAttributes(typeof(XmlDetachedPayloadAttribute), true);
            foreach (XmlDetachedPayloadAttribute oDetachedPayloadAtt in oDetachedPayloadAtts)
            {
                detachedPayloadProperty = _oType.GetProperty(oDetachedPayloadAtt.Property);
                break;
            }            

            // Build a child node
            LocalBuilder childNodeLocal = ILGenerator.DeclareLocal(typeof(InclusionNode), "childNode");

            // Payload-conditional properties waiting to be written inside the next group element.
            // They outlive each pass, so attributes collected in pass 0 are written when a group
            // starts in pass 1, with lastType as their owning type.
            List<PropertyHolder> additionalAttributes = null;
            List<PropertyHolder> additionalAttributeElements = null;
            TypeHolder lastType = null;
            
            // Process the properties
            for (int pass = 0; pass < 2; pass ++)
            {
                // Pass 0 writes attributes and pass 1 writes elements, because an element's
                // attributes must come before any of its child content.
                bool processingAttributes = (pass == 0);
                // Save in variables to avoid problems because this thing changes so often
                IXmlPropertyGroup group = null;
                IXmlPropertyGroup lastGroup = null;
                // Group state is reset for each pass. The stack keeps the enclosing groups, so
                // leaving a group restores the one that was open before it.
                Stack<IXmlPropertyGroup> groupStack = new Stack<IXmlPropertyGroup>();

                // If value is set the don't do anything else
                if (!processingAttributes && valueProperty != null)
                {
                    // In pass 1, an XmlValue property writes its value through the
                    // simple-reference helper and ends the method. The getter is invoked with
                    // call, not callvirt.
                    PushThis();
                    PushWriter();
                    PushObject();
                    ILGenerator.Emit(OpCodes.Call, valueProperty.GetGetMethod());
                    if (valueProperty.PropertyType.IsValueType)
                    {
                        ILGenerator.Emit(OpCodes.Box, valueProperty.PropertyType);
                    }
                    ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlWriter_WriteSimpleReference);
                    return;
                }

                // For each "type" in the hierarchy...
                foreach (TypeHolder type in types)
                {
                    // Save in a variable to avoid problems because this thing changes so often
                    if (group == null || type.Metadata.PropertyGrouping != null)
                    {
                        // A type without its own grouping keeps the group of the previous type in
                        // the hierarchy; the first type with a grouping sets it.
                        group = type.Metadata.PropertyGrouping;
                    }
                    // Prefixes for this type's properties are resolved against that type's own
                    // metadata namespaces.
                    Namespaces = type.Metadata.Namespaces;                    

                    // The declaring type of the detached payload property writes only the payload,
                    // in the element pass and only while a grouping is set. Its other properties
                    // are not iterated.
                    if (detachedPayloadProperty != null && type.Type == detachedPayloadProperty.DeclaringType)
                    {
                        if (!processingAttributes)
                        {
                            if (group != null)
                            {
                                // Entering a group other than the open one pushes the open one,
                                // starts the new group element unless nested, and flushes deferred
                                // payload properties inside it. Leaving a group ends it and
                                // restores the previous one.
                                bool inGroup = group.IsInGroup(detachedPayloadProperty);
                                if (inGroup)
                                {
                                    if (group != lastGroup)
                                    {
                                        // Save the last group
                                        groupStack.Push(lastGroup);
                                        lastGroup = group;

                                        if (!isNested)
                                        {
                                            // The group start uses the last type's metadata, and
                                            // the post-start hook receives the detached payload
                                            // property.
                                            WriteStartGroup(lastGroup, types[types.Length - 1].Metadata);
                                            // Process the namespaces off of the detached payload
                                            PostWriteStartGroup(lastGroup, detachedPayloadProperty);
                                        }
                                        
                                        // Write any additional attributes out
                                        if (additionalAttributes != null)
                                        {
                                            foreach (PropertyHolder attributeHolder in additionalAttributes)
                                            {
                                                WriteProperty(lastType, attributeHolder, true, settings, childNodeLocal, isNested);
                                            }
                                            additionalAttributes = null;
                                        }

                                        // Write any additional attribute elements: This is primarily for WCF compatibility
                                        if (additionalAttributeElements != null)
                                        {
                                            foreach (PropertyHolder attributeElementHolder in additionalAttributeElements)
                                            {
                                                WriteProperty(lastType, attributeElementHolder, false, settings, childNodeLocal, isNested);
                                            }
                                            additionalAttributeElements = null;
                                        }
                                        // Clearing lastType makes the next payload property start
                                        // new lists.
                                        lastType = null;
                                    }
                                }
                                else if (!inGroup && lastGroup != null)
                                {
                                    if (!isNested)
                                    {
                                        WriteEndGroup(lastGroup);
                                    }
                                    // The stack may hold null, meaning no group was open; Pop
                                    // returns it as it is.
                                    lastGroup = groupStack.Count == 0 ? null : groupStack.Pop();
                                }
                                
                                // Emitted after the group handling, so the payload lands inside
                                // the group element when one was started.
                                this.WriteDetachedPayload(detachedPayloadProperty, childNodeLocal);
                            }
                        }                        
                    }
                    else
                    {
                        foreach (PropertyHolder property in type)
                        {
                            // Invalid and overridden property holders produce no IL.
                            if (property.IsValid && !property.IsOverriden)
                            {
                                XmlConditionalIncludeAttribute[] conditionAtts = property.IsValid ? property.GetCustomAttributes<XmlConditionalIncludeAttribute>() : null;
                                if (isNested)
                                {
                                    // In nested writers, framework-namespace properties are
                                    // dropped unless they carry XmlConditionalInclude, whatever
                                    // its condition.
                                    if (Sage.Common.Syndication.Common.IsFrameworkNamespace(property.Namespace) && (conditionAtts == null || conditionAtts.Length == 0))
                                    {
                                        // Framework props are only written when conditionally included
                                        continue;
                                    }
                                }
                                else if (conditionAtts != null && conditionAtts.Length > 0)
                                {
                                    // Only the first XmlConditionalInclude is consulted.
                                    // NestedOnly properties are skipped in non-nested writers, and
                                    // Payload properties are deferred.
                                    if (conditionAtts[0].Condition == ConditionType.NestedOnly)
                                    {
                                        // Skip injected/additional namespace types
                                        continue;
                                    }
                                    else if (conditionAtts[0].Condition == ConditionType.Payload)
                                    {
                                        // Skip properties that are not of the current type
                                        if (property.IsAttribute != processingAttributes)
                                        {
                                            // Payload properties are collected in the pass that
                                            // matches their kind: attributes in pass 0 and
                                            // elements in pass 1.
                                            continue;
                                        }

                                        // Process payload data
                                        if (type != lastType)
                                        {
                                            // New data type
                                            lastType = type;
                                            additionalAttributes = null;
                                            additionalAttributeElements = null;
                                        }
                                        
                                        if (processingAttributes)
                                        {                                            
                                            // Save for second pass
                                            if (additionalAttributes == null)
                                            {
                                                additionalAttributes = new List<PropertyHolder>();
                                            }
                                            additionalAttributes.Add(property);
                                        }
                                        else                        
                                        {
                                            // Save for second pass
                                            if (additionalAttributeElements == null)
                                            {
                                                additionalAttributeElements = new List<PropertyHolder>();
                                            }
                                            additionalAttributeElements.Add(property);
                                        }
                                        // Deferred properties are not written here. They are
                                        // written only when a group starts later, and if no group
                                        // starts they are not written.
                                        continue;
                                    }
                                }

                                // Group transitions are tracked here only for the element pass of
                                // non-nested writers. Attributes and nested writers never open
                                // group elements.
                                if (!isNested && !processingAttributes && group != null)
                                {
                                    ReflectionPropertyHolder reflectionProperty = property as ReflectionPropertyHolder;
                                    // A holder that is not reflection-based passes null to
                                    // IsInGroup, leaving it to the group to decide.
                                    bool inGroup = group.IsInGroup(reflectionProperty != null ? reflectionProperty.PropertyInfo : null);
                                    if (inGroup)
                                    {
                                        if (group != lastGroup)
                                        {
                                            // Save the last group
                                            groupStack.Push(lastGroup);
                                            lastGroup = group;

                                            if (!isNested)
                                            {
                                                WriteStartGroup(lastGroup, types[types.Length - 1].Metadata);
                                                // The post-start hook gets the detached payload
                                                // property when the type has one, otherwise the last
                                                // type's metadata.
                                                if (detachedPayloadProperty != null)
                                                {
                                                    PostWriteStartGroup(lastGroup, detachedPayloadProperty);
                                                }
                                                else
                                                {
                                                    PostWriteStartGroup(lastGroup, types[types.Length - 1].Metadata);
                                                }
                                            }
                                        
                                            // Write any additional attributes out
                                            if (additionalAttributes != null)
                                            {
                                                foreach (PropertyHolder attributeHolder in additionalAttributes)
                                                {
                                                    WriteProperty(lastType, attributeHolder, true, settings, childNodeLocal, isNested);
                                                }
                                                additionalAttributes = null;
                                            }

                                            // Write any additional attribute elements: This is primarily for WCF compatibility
                                            if (additionalAttributeElements != null)
                                            {
                                                foreach (PropertyHolder attributeElementHolder in additionalAttributeElements)
                                                {
                                                    WriteProperty(lastType, attributeElementHolder, false, settings, childNodeLocal, isNested);
                                                }
                                                additionalAttributeElements = null;
                                            }
                                            lastType = null;
                                        }
                                    }
                                    else if (!inGroup && lastGroup != null)
                                    {
                                        if (!isNested)
                                        {
                                            WriteEndGroup(lastGroup);
                                        }
                                        lastGroup = groupStack.Count == 0 ? null : groupStack.Pop();
                                    }
                                }
                                
                                // Group bookkeeping above also runs for attribute properties in
                                // pass 1, even though they are written only in pass 0.
                                if (property.IsAttribute == processingAttributes)
                                {
                                    WriteProperty(type, property, processingAttributes, settings, childNodeLocal, isNested);
                                }
                            }
                        }
                    }
                }

                // Closes the innermost group still open at the end of the pass.
                if (lastGroup != null)
                {
                    if (!isNested)
                    {
                        WriteEndGroup(lastGroup);
                    }
                    lastGroup = null;
                }
                
            }
        }

        /// <summary>
        /// These hooks pass this generator to the group object, so group handling works with the
        /// same ILGenerator and namespace state.
        /// </summary>
        protected virtual void WriteStartGroup(IXmlPropertyGroup propertyGroup, ISMERuntimeObjectProperty metaData)
        {
            propertyGroup.WriteStartGroup(this, metaData);
        }

        protected virtual void PostWriteStartGroup(IXmlPropertyGroup propertyGroup, PropertyInfo detatchedPayloadProperty)
        {
            propertyGroup.PostWriteStartGroup(this, detatchedPayloadProperty);
        }

        protected virtual void PostWriteStartGroup(IXmlPropertyGroup propertyGroup, ISMERuntimeObjectProperty metaData)
        {
            propertyGroup.PostWriteStartGroup(this, metaData);
        }

        protected virtual void WriteEndGroup(IXmlPropertyGroup propertyGroup)
        {
            propertyGroup.WriteEndGroup(this);
        }

        /// <summary>
        /// Emits the full IL for one property: find its inclusion child node, test inclusion and
        /// modification, then run either the included or the excluded branch. Both branches end at
        /// the same label, so exactly one of them runs for each object written.
        /// </summary>
        private void WriteProperty(TypeHolder type, PropertyHolder property, bool processingAttributes, ISerializationSettings settings, LocalBuilder childNodeLocal, bool isNested)
        {            
            string name = property.Name;

            // Generate some comments for ILeDit users
            this.ILGenerator.AddComment(string.Format("Serialize the {0} property", name));

            // Runs before the inclusion test, because IsIncluded reads the child node local.
            GetChildNode(childNodeLocal, property);

            Label skipProperty = this.ILGenerator.DefineLabel("SkipProperty");

            ISMERelationshipProperty relationshipInfo;
            bool includeByDefault;
            // Framework-namespace properties skip both the inclusion test and the modified check.
            // Only the subclass include test can still skip them.
            if (!Sage.Common.Syndication.Common.IsFrameworkNamespace(property.Namespace))
            {
                relationshipInfo = GetRelationshipInfo(property);
                // Default inclusion comes from the relationship metadata when the property has
                // any, otherwise from GetDefaultIncludeByDefault. It is embedded as a constant 0
                // or 1.
                includeByDefault = (relationshipInfo == null) ? this.GetDefaultIncludeByDefault(property) : relationshipInfo.IncludeByDefault;
                this.PushThis();
                this.PushInclusionTree();                    
                this.ILGenerator.Emit(OpCodes.Ldloc, childNodeLocal);
                // After this, IsIncluded receives the incoming inclusion tree, the child node, the
                // property's precedence, its name and the default flag.
                this.ILGenerator.Emit(OpCodes.Ldc_I4, property.Precedence);
                this.ILGenerator.Emit(OpCodes.Ldstr, property.Name);
                this.ILGenerator.Emit(includeByDefault ? OpCodes.Ldc_I4_1 : OpCodes.Ldc_I4_0);
                this.ILGenerator.EmitCall(OpCodes.Callvirt, _oRuntimeObjectXmlWriter_IsIncluded, null);
                this.ILGenerator.Emit(OpCodes.Brfalse, skipProperty);

                // SkipModifiedCheck is read from the build-time settings, so the choice is fixed
                // in the generated IL rather than checked on each call.
                if (settings == null || !settings.SkipModifiedCheck)
                {
                    // Only types that implement IPropertyContainer are checked. If IsModified
                    // returns false for the name, the property takes the skip branch.
                    if (typeof(IPropertyContainer).IsAssignableFrom(type.Type))
                    {
                        this.PushObject();
                        this.ILGenerator.Emit(OpCodes.Castclass, typeof(IPropertyContainer));
                        this.ILGenerator.Emit(OpCodes.Ldstr, property.Name);
                        this.ILGenerator.Emit(OpCodes.Callvirt, ObjectXmlWriter._oIPropertyContainer_IsModified);
                        this.ILGenerator.Emit(OpCodes.Brfalse, skipProperty);
                    }
                }
            }

            // Hook for subclasses to emit extra branches to skipProperty; the base emits nothing.
            this.WritePropertyIncludeTest(property, skipProperty);
            this.WriteIncludedProperty(property, processingAttributes, settings, childNodeLocal);
            Label end = this.ILGenerator.DefineLabel("end");
            
            // Jumps over the excluded branch after an included write.
            this.ILGenerator.Emit(OpCodes.Br, end);
            this.ILGenerator.MarkLabel(skipProperty);
            this.WriteExcludedProperty(property, processingAttributes, settings);
            this.ILGenerator.MarkLabel(end);
        }

        protected virtual void WritePropertyIncludeTest(PropertyHolder property, Label skipProperty)
        {            
        }

        /// <summary>
        /// Picks the emit routine by data type. In the attribute pass only scalar, non-object
        /// properties are handled; a collection or object property marked as an attribute emits
        /// nothing here.
        /// </summary>
        protected virtual void WriteIncludedProperty(PropertyHolder property, bool processingAttributes, ISerializationSettings settings, LocalBuilder childNodeLocal)
        {
            bool isFrameworkNamespace = Sage.Common.Syndication.Common.IsFrameworkNamespace(property.Namespace);
            // Framework-namespace properties pass a null child node, so nested writes use the
            // inclusion tree argument given to Serialize.
            LocalBuilder useChildNodeLocal = isFrameworkNamespace ? null : childNodeLocal;
            
            if (processingAttributes)
            {
                if (!TypeInfoHelper.IsCollectionType(property) && !TypeInfoHelper.IsReferenceType(property))
                {
                    // All (non-null?) values can be represented as attributes
                    Type dataType = property.PropertyType;
                    // Attribute dispatch order is numeric, date, date-time, enum, boolean, then
                    // generic value. The date test uses the holder, while the others use the
                    // declared type.
                    if (TypeInfoHelper.IsNumericType(dataType))
                    {
                        WriteFormattedValueAttribute(property);
                    }
                    else if (TypeInfoHelper.IsDateType(property) || TypeInfoHelper.IsNullableDateType(property))
                    {
                        WriteDateAttribute(property);
                    }
                    else if (TypeInfoHelper.IsDateTimeType(dataType) || TypeInfoHelper.IsNullableDateTimeType(dataType))
                    {
                        WriteDateTimeAttribute(property);
                    }
                    else if (TypeInfoHelper.IsEnumType(dataType) || TypeInfoHelper.IsNullableEnumType(dataType))
                    {
                        WriteEnumAttribute(property);
                    }
                    else if (TypeInfoHelper.IsBooleanType(dataType) || TypeInfoHelper.IsNullableBooleanType(dataType))
                    {
                        WriteBooleanAttribute(property);
                    }
                    else
                    {
                        WriteValueAttribute(property);
                    }
                }            
            }
            else                               
            {
                Type dataType;
                bool isCollection;
                // The blob test comes before the collection test, so a blob property is treated as
                // a single value.
                if (TypeInfoHelper.IsBlobType(property))
                {
                    isCollection = false;
                    dataType = property.PropertyType;
                }
                else if (TypeInfoHelper.IsCollectionType(property))
                {
                    isCollection = true;
                    dataType = TypeInfoHelper.GetItemType(property);
                }
                else
                {
                    isCollection = false;
                    dataType = property.PropertyType;
                }
                                    
                // Element dispatch order is numeric, single date, date-time, enum, boolean, object
                // reference, other collection, other single value. Collections are matched by item
                // type, and date collections have no branch of their own, so they fall to the
                // later tests.
                if(TypeInfoHelper.IsNumericType(dataType))
                {
                    if(isCollection)
                    {
                        WriteFormattedValueCollection(property, settings);
                    }
                    else
                    {
                        WriteFormattedValueElement(property);
                    }                  
                }
                else if (!isCollection && (TypeInfoHelper.IsDateType(property) || TypeInfoHelper.IsNullableDateType(property)))
                {
                    WriteDateElement(property);
                }
                else if (TypeInfoHelper.IsDateTimeType(dataType) || TypeInfoHelper.IsNullableDateTimeType(dataType))
                {
                    if (isCollection)
                    {
                        WriteDateTimeCollection(property, settings);
                    }
                    else
                    {
                        WriteDateTimeElement(property);
                    }
                }
                else if (TypeInfoHelper.IsEnumType(dataType) || TypeInfoHelper.IsNullableEnumType(dataType))
                {
                    if (isCollection)
                    {
                        WriteEnumCollection(property, settings);
                    }
                    else
                    {
                        WriteEnumElement(property);
                    }
                }
                else if (TypeInfoHelper.IsBooleanType(dataType) || TypeInfoHelper.IsNullableBooleanType(dataType))
                {
                    if (isCollection)
                    {
                        WriteBooleanCollection(property, settings);
                    }
                    else
                    {
                        WriteBooleanElement(property);
                    }
                }
                else if (TypeInfoHelper.IsReferenceType(dataType))
                {                
                    // Object-valued properties go through the runtime reference helpers, which
                    // receive the chosen inclusion node.
                    if (isCollection)
                    {
                        WriteReferenceCollection(property, settings, useChildNodeLocal);
                    }
                    else
                    {
                        WriteReference(property, settings, useChildNodeLocal);
                    }        
                }
                else if (isCollection)
                {
                    // Open collection, seperate each item into element
                    WriteValueCollection(property, settings);
                }
                else
                {
                    WriteValueElement(property);
                }
            }
        }

        /// <summary>
        /// Hook emitted on the skip branch; the base writes nothing for excluded properties.
        /// </summary>
        protected virtual void WriteExcludedProperty(PropertyHolder property, bool processingAttributes, ISerializationSettings settings)                                    
        {            
        }

        /// <summary>
        /// Default inclusion when no relationship metadata exists. Scalar non-object values, blobs,
        /// and collections whose items are blobs, nullable, value types, Uri or string-like are
        /// included. Single objects and collections of objects are not included by default.
        /// </summary>
        private bool GetDefaultIncludeByDefault(PropertyHolder property)
        {
            // Only writing out properties that are backed by metadata... in any case always write out attributes
            if (!TypeInfoHelper.IsCollectionType(property) && !TypeInfoHelper.IsReferenceType(property))
            {
                return true;
            }

            // Always write out blob values
            if (TypeInfoHelper.IsBlobType(property))
            {
                return true;
            }

            // Always write out simple reference collections
            if (TypeInfoHelper.IsCollectionType(property))
            {
                Type itemType = TypeInfoHelper.GetItemType(property);
                if (TypeInfoHelper.IsBlobType(itemType) || TypeInfoHelper.IsNullableType(itemType) || itemType.IsValueType || TypeInfoHelper.IsUriType(itemType) || TypeInfoHelper.IsStringType(itemType))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only runtime object metadata carries relationship information. Other holders return null
        /// and fall back to GetDefaultIncludeByDefault.
        /// </summary>
        private ISMERelationshipProperty GetRelationshipInfo(PropertyHolder property)
        {
            if (property.Property is ISMERuntimeObjectProperty)
            {
                // Runtime object properties control how they are included/excluded
                ISMERuntimeObjectProperty runtimeProperty = (ISMERuntimeObjectProperty)property.Property;
                return runtimeProperty.RelationshipInformation;
            }
            return null; 
        }

        /// <summary>
        /// Emits childNode = inclusionTree == null ? null : inclusionTree.GetChild(name). The name
        /// is the collection wrapper name when there is one, otherwise the property name, and only
        /// the local name is used for the lookup, not the namespace.
        /// </summary>
        private void GetChildNode(LocalBuilder childNodeLocal, PropertyHolder property)
        {
            XmlQualifiedName qualifiedName;
            if (TypeInfoHelper.IsCollectionType(property))
            {
                // In this case, return the containing element if one is present, else return the element name
                qualifiedName = ObjectXmlWriter.GetCollectionContainerName(property);
                if (qualifiedName == null)
                {
                    qualifiedName = new XmlQualifiedName(property.Name, property.Namespace);
                }
            }
            else
            {
                qualifiedName = new XmlQualifiedName(property.Name, property.Namespace);
            }

            // Check the inclusion tree to see what it contains
            Label parentIsNull = this.ILGenerator.DefineLabel("parentIsNull");
            Label childNodeDone = this.ILGenerator.DefineLabel("childNodeDone");
            this.PushInclusionTree();
            this.ILGenerator.Emit(OpCodes.Brfalse_S, parentIsNull);
            this.PushInclusionTree();                    
            this.ILGenerator.Emit(OpCodes.Ldstr, qualifiedName.Name);    
            this.ILGenerator.EmitCall(OpCodes.Callvirt, _oInclusionNode_GetChildNode, null);
            this.ILGenerator.Emit(OpCodes.Stloc, childNodeLocal);
            this.ILGenerator.Emit(OpCodes.Br, childNodeDone);
            this.ILGenerator.MarkLabel(parentIsNull);
            this.ILGenerator.Emit(OpCodes.Ldnull);
            this.ILGenerator.Emit(OpCodes.Stloc, childNodeLocal);
            this.ILGenerator.MarkLabel(childNodeDone);
        }
        #endregion
        #endregion
    }
}
