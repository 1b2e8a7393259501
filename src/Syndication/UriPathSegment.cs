/*
 * One segment of a URI path: its text and an optional predicate, the part in parentheses at its end,
 * as in "myService('x')". The texts are kept as they appear in the path, not decoded.
 */
using System;

namespace Sage.Common.Syndication {
	/// <summary>
	/// Represents one segment of a URI path: its text and an optional predicate in parentheses.
	/// </summary>
	public class UriPathSegment {
		/// <summary>
		/// Initializes a new instance of the UriPathSegment class, splitting a predicate in parentheses off the end of the specified segment.
		/// </summary>
		public UriPathSegment(string segment) {
			int index = segment.IndexOf('(');
			if (index >= 0 && segment.EndsWith(")")) {
				Text = segment.Substring(0, index);
				Predicate = segment.Substring(index + 1, segment.Length - index - 2);
			} else
				Text = segment;
		}

		/// <summary>
		/// Gets or sets the text of the segment before the predicate.
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// Gets or sets the predicate, the part between the parentheses at the end of the segment.
		/// </summary>
		public string Predicate { get; set; }

		/// <summary>
		/// Gets the segment as it appears in the path: the text, followed by the predicate in parentheses when there is one.
		/// </summary>
		public string Segment {
			get { return String.IsNullOrEmpty(Predicate) ? Text : Text + "(" + Predicate + ")"; }
		}

		/// <summary>
		/// Returns the path with the segment appended, adding a '/' between them when the path does not end with one.
		/// </summary>
		public static string AppendPath(string path, string segment) {
			if (String.IsNullOrEmpty(path))
				return segment;
			return path.EndsWith("/") ? path + segment : path + "/" + segment;
		}

		/// <summary>
		/// Returns a segment for each of the specified strings.
		/// </summary>
		public static UriPathSegment[] FromArray(string[] segments) {
			var result = new UriPathSegment[segments.Length];
			for (int i=0;i<segments.Length;i++)
				result[i] = new UriPathSegment(segments[i]);
			return result;
		}
	}
}
