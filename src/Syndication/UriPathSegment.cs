/*
 * One segment of a URI path: its text and an optional predicate, the part in parentheses at its end,
 * as in "myService('x')". The texts are kept as they appear in the path, not decoded.
 */
using System;

namespace Sage.Common.Syndication {
	public class UriPathSegment {
		public UriPathSegment(string segment) {
			int index = segment.IndexOf('(');
			if (index >= 0 && segment.EndsWith(")")) {
				Text = segment.Substring(0, index);
				Predicate = segment.Substring(index + 1, segment.Length - index - 2);
			} else
				Text = segment;
		}

		public string Text { get; set; }

		public string Predicate { get; set; }

		public string Segment {
			get { return String.IsNullOrEmpty(Predicate) ? Text : Text + "(" + Predicate + ")"; }
		}

		public static string AppendPath(string path, string segment) {
			if (String.IsNullOrEmpty(path))
				return segment;
			return path.EndsWith("/") ? path + segment : path + "/" + segment;
		}

		public static UriPathSegment[] FromArray(string[] segments) {
			var result = new UriPathSegment[segments.Length];
			for (int i=0;i<segments.Length;i++)
				result[i] = new UriPathSegment(segments[i]);
			return result;
		}
	}
}
