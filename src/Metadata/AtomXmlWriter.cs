/*
 * Generates Atom writers: contents, the embedded schema and the list information after a feed's links.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
	/// <summary>
	/// Generates Atom writers: the "content" member goes through RuntimeAtomXmlWriter.WriteContents, the "generator"
	/// member through WriteGenerator, and after a feed's links come its embedded schema and its list information
	/// (group and sort hints).
	/// </summary>
	public class AtomXmlWriter : ObjectXmlWriter
	{
		/// <summary>
		/// Property names looked up on the serialized type to find the group and sort hints written
		/// after a feed's links.
		/// </summary>
		private const string Groups = "Groups";
		private const string Sorts = "Sorts";

		private static MethodInfo _oWriteContents;
		private static MethodInfo _oWriteSchema;
		private static MethodInfo _oWriteListInfo;
		private static MethodInfo _oWriteGenerator;

		/// <summary>
		/// Resolves the non-public instance methods of RuntimeAtomXmlWriter once, for every
		/// generated writer; the emitted code calls them with this as the receiver.
		/// </summary>
		static AtomXmlWriter() {
			_oWriteContents = typeof(RuntimeAtomXmlWriter).GetMethod("WriteContents", BindingFlags.NonPublic | BindingFlags.Instance);
			_oWriteSchema = typeof(RuntimeAtomXmlWriter).GetMethod("WriteSchema", BindingFlags.NonPublic | BindingFlags.Instance);
			_oWriteListInfo = typeof(RuntimeAtomXmlWriter).GetMethod("WriteListInfo", BindingFlags.NonPublic | BindingFlags.Instance);
			_oWriteGenerator = typeof(RuntimeAtomXmlWriter).GetMethod("WriteGenerator", BindingFlags.NonPublic | BindingFlags.Instance);
		}

		public AtomXmlWriter() {
		}

		/// <summary>
		/// Generated writers are based on RuntimeAtomXmlWriter, whose instance methods the emitted
		/// calls below target through PushThis.
		/// </summary>
		protected override Type BaseRuntimeWriter {
			get { return typeof(RuntimeAtomXmlWriter); }
		}

		protected override void WriteReference(PropertyHolder property, ISerializationSettings settings, LocalBuilder inclusionTreeLocal) {
			// Both the name and the type must match; a content property of any other type falls
			// through to the base reference writing.
			if (property.Name == RuntimeAtomXmlWriter.Content && typeof(Contents).IsAssignableFrom(property.PropertyType)) {
				PushThis();
				PushWriter();
				PushValue(property);
				ILGenerator.Emit(OpCodes.Call, _oWriteContents);
			}
			else if (property.Name == RuntimeAtomXmlWriter.Generator && property.PropertyType == typeof(FeedGenerator)) {
				PushThis();
				PushWriter();
				PushValue(property);
				ILGenerator.Emit(OpCodes.Call, _oWriteGenerator);
			}
			else {
				base.WriteReference(property, settings, inclusionTreeLocal);
			}
		}

		protected override void WriteReferenceCollection(PropertyHolder property, ISerializationSettings settings, LocalBuilder inclusionTreeLocal) {
			// The base collection is written first, so the schema and the list information follow
			// the links in the output.
			base.WriteReferenceCollection(property, settings, inclusionTreeLocal);
			if (property.PropertyType == typeof(FeedLinkCollection)) {
				// Type is the type being serialized, and only feed types get the embedded schema.
				if (typeof(IFeed).IsAssignableFrom(Type)) {
					PushThis();
					PushWriter();
					PushValue(property);
					ILGenerator.Emit(OpCodes.Call, _oWriteSchema);
				}

				// GetProperty with a return type matches only a property of exactly that type, and
				// both properties must exist or no list information is emitted.
				PropertyInfo groups = Type.GetProperty(Groups, typeof(FeedGroupCollection));
				PropertyInfo sorts = Type.GetProperty(Sorts, typeof(FeedSortCollection));
				if (groups != null && sorts != null) {
					PushThis();
					PushWriter();
					// These pushes leave this, the writer, the groups collection and then the
					// sorts collection on the stack as the receiver and arguments of
					// WriteListInfo.
					PushObject();
					ILGenerator.Emit(OpCodes.Callvirt, groups.GetGetMethod());
					PushObject();
					ILGenerator.Emit(OpCodes.Callvirt, sorts.GetGetMethod());
					ILGenerator.Emit(OpCodes.Call, _oWriteListInfo);
				}
			}
		}
	}
}
