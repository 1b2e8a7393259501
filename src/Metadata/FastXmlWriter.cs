/*
 * Records XmlWriter calls as IL instead of writing XML. Each supported override uses the
 * IILGenerator assigned to ILGenerator to emit code that loads argument 1 of the method being
 * generated, pushes the call's arguments as constants, and calls the matching XmlWriter method
 * virtually. The emitted method therefore replays the same sequence of writes on whatever writer
 * is passed as its second argument at run time. The static constructor resolves the target
 * MethodInfos once for all instances. ILGenerator must be set before any write call, because every
 * emitting method uses it directly.
 */
using System;
using System.Xml;
using Sage.Utilities.DynamicCode;
using System.Reflection;
using System.Reflection.Emit;

namespace Sage.Common.Metadata {
	/// <summary>
	/// Summary description for FastXmlWriter.
	/// </summary>
	public abstract class FastXmlWriter : XmlWriter {
		/// <summary>
		/// These are the targets of the emitted callvirt instructions. They are resolved from
		/// XmlWriter in the static constructor and shared by every instance.
		/// </summary>
		private static MethodInfo _oClose;
		private static MethodInfo _oFlush;
		private static MethodInfo _oLookupPrefix;
		private static MethodInfo _oWriteComment;
		private static MethodInfo _oWriteEndAttribute;
		private static MethodInfo _oWriteEndDocument;
		private static MethodInfo _oWriteEndElement;
		private static MethodInfo _oWriteProcessingInstruction;
		private static MethodInfo _oWriteStartAttribute;
		private static MethodInfo _oWriteStartDocument;
		private static MethodInfo _oWriteStartElement;
		private static MethodInfo _oWriteString;
		/// <summary>
		/// Used only by PushTypeArg to turn a loaded type token into a System.Type object.
		/// </summary>
		private static MethodInfo _oGetTypeFromHandle;

		private IILGenerator _il;
		/// <summary>
		/// This is the value reported by the WriteState property. It is set at emit time only by
		/// Close and the start methods, so it follows the calls made on this object rather than the
		/// state of the writer that later runs the IL.
		/// </summary>
		private WriteState	_eState;

		static FastXmlWriter() {
			Type oWriter = typeof(XmlWriter);

			_oClose						= oWriter.GetMethod("Close");
			_oFlush						= oWriter.GetMethod("Flush");
			_oLookupPrefix				= oWriter.GetMethod("LookupPrefix");
			_oWriteComment				= oWriter.GetMethod("WriteComment");
			_oWriteEndAttribute			= oWriter.GetMethod("WriteEndAttribute");
			_oWriteEndElement			= oWriter.GetMethod("WriteEndElement");
			_oWriteEndDocument			= oWriter.GetMethod("WriteEndDocument");
			_oWriteProcessingInstruction	= oWriter.GetMethod("WriteProcessingInstruction");
			// XmlWriter declares several overloads of these names, so the three-string signature
			// is chosen explicitly. It matches the start methods below, which push prefix, local
			// name and namespace in that order.
			_oWriteStartAttribute		= oWriter.GetMethod("WriteStartAttribute", new Type[] { typeof(string), typeof(string), typeof(string) } );
			// The empty type array selects the parameterless overload, matching
			// WriteStartDocument(), which pushes no arguments.
			_oWriteStartDocument		= oWriter.GetMethod("WriteStartDocument", new Type[] {} );
			_oWriteStartElement			= oWriter.GetMethod("WriteStartElement", new Type[] { typeof(string), typeof(string), typeof(string) });
			_oWriteString				= oWriter.GetMethod("WriteString");
			_oGetTypeFromHandle			= typeof(Type).GetMethod("GetTypeFromHandle", new Type[] { typeof(RuntimeTypeHandle) });
		}

		protected FastXmlWriter() {
			_eState = WriteState.Start;
		}

		public IILGenerator ILGenerator {
			get { return _il; }
			set { _il = value; }
		}

		/// <summary>
		/// Leaves a System.Type on the stack. ldtoken pushes the runtime handle and
		/// GetTypeFromHandle converts it, so for typeof(string) the generated code yields the same
		/// object as typeof(string).
		/// </summary>
		protected void PushTypeArg(Type type) {
			_il.Emit(OpCodes.Ldtoken, type);
			_il.Emit(OpCodes.Call, _oGetTypeFromHandle );
		}

		/// <summary>
		/// Pushes argument 0 of the method being generated.
		/// </summary>
		protected void PushThis() {
			_il.Emit(OpCodes.Ldarg_0);
		}

		/// <summary>
		/// Argument 1 is the XmlWriter the generated code writes to. Every emitting override pushes
		/// it first so it sits below the call's arguments on the stack.
		/// </summary>
		protected void PushWriter() {
			_il.Emit(OpCodes.Ldarg_1);
		}

		/// <summary>
		/// Closes the stream, but (unlike Flush()) first auto-closes any unclosed 
		/// elements
		/// </summary>
		public override void Close() { 
			// The state changes here at emit time, but the writer itself is closed only when the
			// generated code runs.
			_eState = WriteState.Closed;
			PushWriter();
			_il.Emit(OpCodes.Callvirt, _oClose);
		}

		/// <summary>
		/// The stream is flushed
		/// </summary>
		public override void Flush() {
			PushWriter();
			_il.Emit(OpCodes.Callvirt, _oFlush);
		}

		/// <summary>
		/// Resolves a namespace to a prefix in the current scope
		/// </summary>
		public override string LookupPrefix(string ns) {
			// The prefix is known only when the generated code runs. Pop discards the emitted
			// call's result to keep the stack balanced, and the caller receives string.Empty.
			PushWriter();
			_il.Emit(OpCodes.Ldstr, ns);
			_il.Emit(OpCodes.Callvirt, _oLookupPrefix);
			_il.Emit(OpCodes.Pop);
			return string.Empty;
		}

		/// <summary>
		/// Base64 encode and write binary content
		/// </summary>
		public override void WriteBase64(byte[] buffer, int index, int count) {
			throw new Exception("Not implemented");
		}

		/// <summary>
		/// Writes a &lt;![CDATA[...]]&gt; block
		/// </summary>
		public override void WriteCData(string text) {
			throw new Exception("Not implemented");
		}

		public override void WriteCharEntity(char ch) {
			throw new Exception("Not implemented");
		}

		public override void WriteChars(char[] buffer, int index, int count) {
			throw new Exception("Not implemented");
		}

		/// <summary>
		/// Writes a comment &lt;!-- ... --&gt;
		/// </summary>
		public override void WriteComment(string text) {
			PushWriter();
			_il.Emit(OpCodes.Ldstr, text);
			_il.Emit(OpCodes.Callvirt, _oWriteComment);
		}

		public override void WriteDocType(string name, string pubid, string sysid, string subset) {
			throw new Exception("Not implemented");
		}

		public override void WriteEndAttribute() {
			PushWriter();
			_il.Emit(OpCodes.Callvirt, _oWriteEndAttribute);
		}

		/// <summary>
		/// Closes any open elements or attributes
		/// </summary>
		public override void WriteEndDocument() {
			PushWriter();
			_il.Emit(OpCodes.Callvirt, _oWriteEndDocument);
		}

		/// <summary>
		/// Closes one element and pops the corresponding namespace scope
		/// </summary>
		public override void WriteEndElement() {
			PushWriter();
			_il.Emit(OpCodes.Callvirt, _oWriteEndElement);
		}

		public override void WriteEntityRef(string name) {
			throw new Exception("Not implemented");
		}

		public override void WriteFullEndElement() {
			throw new Exception("Not implemented");
		}

		public override void WriteProcessingInstruction(string name, string text) {
			PushWriter();
			_il.Emit(OpCodes.Ldstr, name);
			_il.Emit(OpCodes.Ldstr, text);
			_il.Emit(OpCodes.Callvirt, _oWriteProcessingInstruction);
		}

		public override void WriteRaw(string data) {
			throw new Exception("Not implemented");
		}

		public override void WriteRaw(char[] buffer, int index, int count) {
			throw new Exception("Not implemented");
		}

		public override void WriteStartAttribute(string prefix, string localName, string ns) {
			_eState = WriteState.Attribute;
			PushWriter();
			// ldstr needs a literal string, so a null argument is pushed with ldnull instead. All
			// three values are handled the same way, leaving writer, prefix, localName and ns on
			// the stack for the call.
			if( prefix == null ) {
				_il.Emit(OpCodes.Ldnull);
			} else {
				_il.Emit(OpCodes.Ldstr, prefix);
			}
			if( localName == null ) {
				_il.Emit(OpCodes.Ldnull);
			} else {
				_il.Emit(OpCodes.Ldstr, localName);
			}
			if( ns == null ) {
				_il.Emit(OpCodes.Ldnull);
			} else {
				_il.Emit(OpCodes.Ldstr, ns);
			}
			_il.Emit(OpCodes.Callvirt, _oWriteStartAttribute);
		}

		public override void WriteStartDocument(bool standalone) {
			throw new Exception("Not implemented");
		}

		public override void WriteStartDocument() {
			_eState = WriteState.Prolog;
			PushWriter();
			_il.Emit(OpCodes.Callvirt, _oWriteStartDocument);
		}

		public override void WriteStartElement(string prefix, string localName, string ns) {
			_eState = WriteState.Element;
			PushWriter();
			// Uses the same null handling and push order as WriteStartAttribute.
			if( prefix == null ) {
				_il.Emit(OpCodes.Ldnull);
			} else {
				_il.Emit(OpCodes.Ldstr, prefix);
			}
			if( localName == null ) {
				_il.Emit(OpCodes.Ldnull);
			} else {
				_il.Emit(OpCodes.Ldstr, localName);
			}
			if( ns == null ) {
				_il.Emit(OpCodes.Ldnull);
			} else {
				_il.Emit(OpCodes.Ldstr, ns);
			}
			_il.Emit(OpCodes.Callvirt, _oWriteStartElement);
		}

		public override WriteState WriteState {
			get { return _eState; }
		}

		public override void WriteString(string text) {
			PushWriter();
			// A null text is passed on as null to the runtime writer rather than emitted as a
			// literal.
			if( text == null ) {
				_il.Emit(OpCodes.Ldnull);
			} else {
				_il.Emit(OpCodes.Ldstr, text);
			}
			_il.Emit(OpCodes.Callvirt, _oWriteString);
		}

		public override void WriteSurrogateCharEntity(char lowChar, char highChar) {
			throw new Exception("Not implemented");
		}

		public override void WriteWhitespace(string ws) {
			throw new Exception("Not implemented");
		}
	}
}
