/*
 * An abstract XmlReader that reads no XML: each overridden member instead writes IL into the
 * attached IILGenerator that calls the same XmlReader member on the generated method's second
 * argument. A subclass drives itself like an ordinary reader, and the calls it makes are recorded
 * in order as a call sequence for a dynamic method in which argument 0 is the instance and
 * argument 1 is the real XmlReader. The static constructor resolves the XmlReader MethodInfos
 * once, and the ILGenerator property must be set before any emitting member runs. The values these
 * members return to the caller are fixed placeholders, not data from a document.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;

using Sage.Utilities.DynamicCode;

namespace Sage.Common.Metadata {
    public abstract class FastXmlReader : XmlReader {
        /// <summary>
        /// Each field holds a property getter or method of XmlReader. Suffixed names are overloads:
        /// the plain one takes an Int32 index or no arguments, the "2" one takes name and
        /// namespace, and the "3" one takes only a name.
        /// </summary>
        private static MethodInfo _oAttributeCount;
        private static MethodInfo _oBaseURI;
        private static MethodInfo _oClose;
        private static MethodInfo _oEOF;
        private static MethodInfo _oGetAttribute;
        private static MethodInfo _oGetAttribute2;
        private static MethodInfo _oGetAttribute3;
        private static MethodInfo _oHasValue;
        private static MethodInfo _oIsEmptyElement;
        private static MethodInfo _oLocalName;
        private static MethodInfo _oMoveToAttribute;
        private static MethodInfo _oMoveToAttribute2;
        private static MethodInfo _oMoveToElement;
        private static MethodInfo _oMoveToFirstAttribute;
        private static MethodInfo _oMoveToNextAttribute;
        private static MethodInfo _oNamespaceURI;
        private static MethodInfo _oNodeType;
        private static MethodInfo _oPrefix;
        private static MethodInfo _oRead;
        private static MethodInfo _oReadAttributeValue;
        private static MethodInfo _oValue;
        private static MethodInfo _oGetTypeFromHandle;

        /// <summary>
        /// Null until the ILGenerator setter is called. Every emitting member dereferences it.
        /// </summary>
        private IILGenerator _il;
        /// <summary>
        /// Set only by the constructor, so ReadState always reports Initial.
        /// </summary>
        private ReadState    _eState;

        /// <summary>
        /// Overloads are chosen by exact parameter-type arrays, so each field is bound to one
        /// specific XmlReader signature.
        /// </summary>
        static FastXmlReader() {
            Type x = typeof(XmlReader);

            _oAttributeCount       = x.GetProperty("AttributeCount").GetGetMethod();
            _oBaseURI              = x.GetProperty("BaseURI").GetGetMethod();
            _oClose                = x.GetMethod("Close");
            _oEOF                  = x.GetProperty("EOF").GetGetMethod();
            _oGetAttribute         = x.GetMethod("GetAttribute", new Type [] { typeof(Int32) });
            _oGetAttribute2        = x.GetMethod("GetAttribute", new Type [] { typeof(String), typeof(String) });
            _oGetAttribute3        = x.GetMethod("GetAttribute", new Type [] { typeof(String) });
            _oHasValue             = x.GetProperty("HasValue").GetGetMethod();
            _oIsEmptyElement       = x.GetProperty("IsEmptyElement").GetGetMethod();
            _oLocalName            = x.GetProperty("LocalName").GetGetMethod();
            _oMoveToAttribute      = x.GetMethod("MoveToAttribute", new Type [] { typeof(String), typeof(String) });
            _oMoveToAttribute2     = x.GetMethod("MoveToAttribute", new Type [] { typeof(String) });
            _oMoveToElement        = x.GetMethod("MoveToElement");
            _oMoveToFirstAttribute = x.GetMethod("MoveToFirstAttribute");
            _oMoveToNextAttribute  = x.GetMethod("MoveToNextAttribute");
            _oNamespaceURI         = x.GetProperty("NamespaceURI").GetGetMethod();
            _oNodeType             = x.GetProperty("NodeType").GetGetMethod();
            _oPrefix               = x.GetProperty("Prefix").GetGetMethod();
            _oRead                 = x.GetMethod("Read");
            _oReadAttributeValue   = x.GetMethod("ReadAttributeValue");
            _oValue                = x.GetProperty("Value").GetGetMethod();

            // Used by PushTypeArg to turn a loaded token into a System.Type at run time.
            _oGetTypeFromHandle    = typeof(Type).GetMethod("GetTypeFromHandle", new Type [] { typeof(RuntimeTypeHandle) });
        }

        protected FastXmlReader() {
            _eState = ReadState.Initial;
        }

        public IILGenerator ILGenerator {
            get { return _il; }
            set { _il = value; }
        }

        /// <summary>
        /// ldtoken followed by Type.GetTypeFromHandle leaves a System.Type on the generated stack,
        /// the same as typeof(type) in the emitted code.
        /// </summary>
        protected void PushTypeArg(Type type) {
            _il.Emit(OpCodes.Ldtoken, type);
            _il.Emit(OpCodes.Call, _oGetTypeFromHandle);
        }
        /// <summary>
        /// Argument 0 of the generated method is the instance it runs on.
        /// </summary>
        protected void PushThis() {
            _il.Emit(OpCodes.Ldarg_0);
        }
        /// <summary>
        /// Argument 1 is the XmlReader that the emitted calls target. Every override loads it first
        /// so it becomes the call's receiver.
        /// </summary>
        protected void PushReader() {
            _il.Emit(OpCodes.Ldarg_1);
        }

        #region XmlReader implementation
        /// <summary>
        /// Every override follows this pattern. It loads the reader, then emits the call, which
        /// leaves the member's result on the generated evaluation stack for subclass-emitted IL to
        /// consume. The returned 0 is only a placeholder.
        /// </summary>
        public override Int32 AttributeCount {
            get {
                this.PushReader();

                _il.Emit(OpCodes.Call, _oAttributeCount);

                return 0;
            }
        }
        public override String BaseURI {
            get {
                this.PushReader();

                _il.Emit(OpCodes.Call, _oBaseURI);

                return String.Empty;
            }
        }
        /// <summary>
        /// Close returns void, so the emitted call leaves nothing on the stack.
        /// </summary>
        public override void Close() {
            this.PushReader();

            _il.Emit(OpCodes.Call, _oClose);
        }
        /// <summary>
        /// Depth emits no IL and throws as soon as it is called.
        /// </summary>
        public override Int32 Depth {
            get { throw new Exception("The method or operation is not implemented."); }
        }
        public override Boolean EOF {
            get {
                this.PushReader();

                _il.Emit(OpCodes.Call, _oEOF);

                return false;
            }
        }
        public override String GetAttribute(Int32 i) {
            this.PushReader();

            // The index is baked in as a constant. For example, GetAttribute(2) emits ldc.i4 2, so
            // the generated method always asks for attribute 2.
            _il.Emit(OpCodes.Ldc_I4, i);

            _il.Emit(OpCodes.Call, _oGetAttribute);

            return String.Empty;
        }
        public override String GetAttribute(String name, String namespaceURI) {
            this.PushReader();

            _il.Emit(OpCodes.Ldstr, name);

            // A null namespace cannot be loaded with ldstr, so ldnull is emitted instead. The name
            // is loaded first and the namespace second, matching the parameter order of the
            // two-string overload.
            if (namespaceURI == null) {
                _il.Emit(OpCodes.Ldnull);
            } else {
                _il.Emit(OpCodes.Ldstr, namespaceURI);
            }

            _il.Emit(OpCodes.Call, _oGetAttribute2);

            return String.Empty;
        }
        public override String GetAttribute(String name) {
            this.PushReader();

            _il.Emit(OpCodes.Ldstr, name);

            _il.Emit(OpCodes.Call, _oGetAttribute3);

            return String.Empty;
        }
        public override Boolean HasValue {
            get {
                this.PushReader();

                _il.Emit(OpCodes.Call, _oHasValue);

                return false;
            }
        }
        public override Boolean IsEmptyElement {
            get {
                this.PushReader();

                _il.Emit(OpCodes.Call, _oIsEmptyElement);

                return false;
            }
        }
        public override String LocalName {
            get {
                this.PushReader();

                _il.Emit(OpCodes.Call, _oLocalName);

                return String.Empty;
            }
        }
        /// <summary>
        /// LookupNamespace emits nothing and throws when called.
        /// </summary>
        public override String LookupNamespace(String prefix) {
            throw new Exception("The method or operation is not implemented.");
        }
        public override Boolean MoveToAttribute(String name, String ns) {
            this.PushReader();

            _il.Emit(OpCodes.Ldstr, name);

            // As in the two-string GetAttribute, a null namespace becomes ldnull, and name and
            // namespace are loaded in parameter order.
            if (ns == null) {
                _il.Emit(OpCodes.Ldnull);
            } else {
                _il.Emit(OpCodes.Ldstr, ns);
            }

            _il.Emit(OpCodes.Call, _oMoveToAttribute);

            return false;
        }
        public override Boolean MoveToAttribute(String name) {
            this.PushReader();

            _il.Emit(OpCodes.Ldstr, name);

            _il.Emit(OpCodes.Call, _oMoveToAttribute2);

            return false;
        }
        /// <summary>
        /// The false result is a placeholder. The real Boolean is produced only when the generated
        /// method runs.
        /// </summary>
        public override Boolean MoveToElement() {
            this.PushReader();

            _il.Emit(OpCodes.Call, _oMoveToElement);

            return false;
        }
        public override Boolean MoveToFirstAttribute() {
            this.PushReader();

            _il.Emit(OpCodes.Call, _oMoveToFirstAttribute);

            return false;
        }
        public override Boolean MoveToNextAttribute() {
            this.PushReader();

            _il.Emit(OpCodes.Call, _oMoveToNextAttribute);

            return false;
        }
        /// <summary>
        /// NameTable emits nothing and throws when read.
        /// </summary>
        public override XmlNameTable NameTable {
            get { throw new Exception("The method or operation is not implemented."); }
        }
        public override String NamespaceURI {
            get {
                this.PushReader();

                _il.Emit(OpCodes.Call, _oNamespaceURI);

                return String.Empty;
            }
        }
        /// <summary>
        /// Code that branches on NodeType while emitting always sees Element, so only the Element
        /// branch emits IL.
        /// </summary>
        public override XmlNodeType NodeType {
            get {
                this.PushReader();
                
                _il.Emit(OpCodes.Call, _oNodeType);

                return XmlNodeType.Element;
            }
        }
        public override String Prefix {
            get {
                this.PushReader();

                _il.Emit(OpCodes.Call, _oPrefix);

                return String.Empty;
            }
        }
        /// <summary>
        /// Because false is returned, a subclass loop such as while (Read()) runs no iterations. It
        /// emits a single call to Read and nothing for the loop body.
        /// </summary>
        public override Boolean Read() {
            this.PushReader();

            _il.Emit(OpCodes.Call, _oRead);

            return false;
        }
        public override Boolean ReadAttributeValue() {
            this.PushReader();

            _il.Emit(OpCodes.Call, _oReadAttributeValue);

            return false;
        }
        /// <summary>
        /// This reports the emitter's own state, not the target reader's, and emits no IL.
        /// </summary>
        public override ReadState ReadState {
            get { return _eState; }
        }
        /// <summary>
        /// ResolveEntity emits nothing and throws when called.
        /// </summary>
        public override void ResolveEntity() {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// The call emitted here leaves the target reader's string value on the stack. The empty
        /// string returned is only for the caller building the IL.
        /// </summary>
        public override String Value {
            get {
                this.PushReader();

                _il.Emit(OpCodes.Call, _oValue);

                return String.Empty;
            }
        }
        #endregion
    }
}
