using System;
using System.Reflection;

namespace Sage.Common.Metadata
{
	public class AtomXmlReader : ObjectXmlReader
	{
		internal const string EntryRoot = "entry";

		private static MethodInfo _oReadContents;


		static AtomXmlReader() {
			_oReadContents = typeof(RuntimeAtomXmlReader).GetMethod("ReadContents", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		}

		public AtomXmlReader() {
		}
		protected override Type BaseRuntimeReader {
			get { return typeof(RuntimeAtomXmlReader); }
		}


		protected override void ReadReferenceElement(PropertyHolder property) {
			if ( property.Name == "content" ) {
				PushThis();
				ILGenerator.Emit(System.Reflection.Emit.OpCodes.Castclass, typeof(RuntimeAtomXmlReader));
				PushReader();
				ILGenerator.Emit(System.Reflection.Emit.OpCodes.Call, _oReadContents);
			}
			else {
				base.ReadReferenceElement(property);
			}
		}
	}
}
