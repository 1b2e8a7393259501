/*
 * Treats a service address as a path whose optional trailing "$service/<method>" pair is held
 * apart from the path segments. Parsing splits that pair off into the service method, and building
 * the path appends it back after the base path is built. Because the pair is removed from the
 * segments, Service and ServicePredicate always read the first remaining segment.
 */
using System;

namespace Sage.Common.Syndication {
	/// <summary>
	/// SDataSystemUri is a specialized class for handling schema and metadata system URIs
	/// </summary>
	public class SDataSystemUri : UriFormatter {
		public const int ServicePathIndex		= 0;

		string _strServiceMethod;

		public SDataSystemUri()
			: this((Uri) null) {
		}

		public SDataSystemUri(string uri)
			: this(String.IsNullOrEmpty(uri) ? null : new Uri(uri)) {
		}

		public SDataSystemUri(SDataSystemUri uri)
			: base(uri) {
		}

		public SDataSystemUri(UriFormatter uri)
			: base(uri) {
		}

		public SDataSystemUri(Uri uri)
			: base(uri) {
		}
	
		public string Service {
			get {
				var segments = PathSegments;
				// With no segments, the service reads as an empty string, not null.
				if (segments.Length <= 0)
					return String.Empty;
				return segments[ServicePathIndex].Text;
			}
			set {
				GetPathSegment(ServicePathIndex).Text = value;
			}
		}

		public string ServicePredicate {
			get {
				var segments = PathSegments;
				string strPredicate = (segments.Length > 0) ? segments[ServicePathIndex].Predicate : null;
				// A missing or empty predicate both read as null.
				if (!String.IsNullOrEmpty(strPredicate))
					return strPredicate;
				return null;
			}
			set {
				GetPathSegment(ServicePathIndex).Predicate = value;
			}
		}

		public string ServiceMethod {
			get {
				CheckParsePath();
				return _strServiceMethod;
			}
			// CheckParsePath runs before the assignment, so any parse it triggers happens before
			// the new value is stored, not after it.
			set {
				if (_strServiceMethod != value) {
					CheckParsePath();
					_strServiceMethod = value;
					RequiresRebuildPath = true;
				}
			}
		}

		protected override void OnParsePath() {
			base.OnParsePath();
			ParseServiceMethod();
		}

		internal override void OnRequiresRebuildPathChanged() {
			base.OnRequiresRebuildPathChanged();
			// Splitting the pair off again keeps it out of the segments.
			if (RequiresRebuildPath)
				ParseServiceMethod();
		}

		protected override void OnBuildPath() {
			base.OnBuildPath();
			if (!String.IsNullOrEmpty(_strServiceMethod)) {
				var strPath = PathInternal;
				// The pair is appended only when a method is set, so an empty method gives the
				// plain service path.
				strPath = UriPathSegment.AppendPath(strPath, "$service");
				strPath = UriPathSegment.AppendPath(strPath, _strServiceMethod);
				PathInternal = strPath;
			}
		}

		public void BuildLocalPath(params string[] segments)
		{
			BuildLocalPath(UriPathSegment.FromArray(segments));
		}

		public void BuildLocalPath(UriPathSegment[] segments) {
			// Empty clears the address first, then scheme, port, server and host are taken from
			// Configuration before the segments are appended.
			Empty();
			UseSSL = Configuration.EnableSSL;
			Port = Configuration.Port;
			Server = Configuration.Server;
			Host = LocalHost;
			AppendPath(segments);
		}

		void ParseServiceMethod() {
			var segments = PathSegments;
			// At least three segments are required, so "$service" is never the first segment. For
			// example, [app, $SERVICE, run] gives method "run" and segments [app], because the
			// compare ignores case.
			if (segments.Length > 2 && (segments[segments.Length-2] != null) && String.Compare(segments[segments.Length-2].Segment, "$service", true) == 0) {
				_strServiceMethod = segments[segments.Length-1].Segment;
				var serviceSegments = new UriPathSegment[segments.Length-2];
				for (int i=0;i<segments.Length-2;i++)
					serviceSegments[i] = segments[i];
				PathSegmentsInternal = serviceSegments;
			}
		}
	}
}
