/*
 * Customizes IL generation of an object XML reader for Atom data. A property named "content", or a
 * "generator" property of type FeedGenerator, is read by a call to RuntimeAtomXmlReader's
 * ReadContents or ReadGenerator on the generated reader. Every other property goes to the base
 * handling. The two methods are looked up by reflection once, in the static constructor.
 */
using System;
using System.Reflection;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
	public class AtomXmlReader : ObjectXmlReader
	{
		internal const string EntryRoot = "entry";

		private static MethodInfo _oReadContents;
		private static MethodInfo _oReadGenerator;


		static AtomXmlReader() {
			_oReadContents = typeof(RuntimeAtomXmlReader).GetMethod("ReadContents", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			_oReadGenerator = typeof(RuntimeAtomXmlReader).GetMethod("ReadGenerator", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		}

		public AtomXmlReader() {
		}
		protected override Type BaseRuntimeReader {
			get { return typeof(RuntimeAtomXmlReader); }
		}


		protected override void ReadReferenceElement(PropertyHolder property) {
			if ( property.Name == "content" ) {
				PushThis();
				// The generated reader is cast to RuntimeAtomXmlReader because the emitted call
				// targets an instance method of that type. The instance is pushed first and the
				// reader argument second.
				ILGenerator.Emit(System.Reflection.Emit.OpCodes.Castclass, typeof(RuntimeAtomXmlReader));
				PushReader();
				ILGenerator.Emit(System.Reflection.Emit.OpCodes.Call, _oReadContents);
			}
			else if ( property.Name == "generator" && property.PropertyType == typeof(FeedGenerator) ) {
				PushThis();
				ILGenerator.Emit(System.Reflection.Emit.OpCodes.Castclass, typeof(RuntimeAtomXmlReader));
				PushReader();
				ILGenerator.Emit(System.Reflection.Emit.OpCodes.Call, _oReadGenerator);
			}
			else {
				base.ReadReferenceElement(property);
			}
		}
	}
}
