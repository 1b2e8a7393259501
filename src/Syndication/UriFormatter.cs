/*
 * Holds an http or https address as scheme, host, port, server (the first path segment, the virtual
 * directory) and the path segments below the server. The path below the server is kept as text and
 * split into segments only when they are first needed (OnParsePath). Changing the segments sets
 * RequiresRebuildPath, and the text is rebuilt from them (OnBuildPath) when the address is read.
 */
using System;

namespace Sage.Common.Syndication {
	/// <summary>
	/// Holds an http or https address as scheme, host, port, server and path segments, and builds its text.
	/// </summary>
	public class UriFormatter {
		/// <summary>
		/// The host name of local addresses.
		/// </summary>
		protected const string LocalHost = "localhost";

		string _strPath;
		string _strQuery;
		UriPathSegment[] _oSegments;
		bool _bRequiresParsePath;
		bool _bRequiresRebuildPath;

		/// <summary>
		/// Initializes a new instance of the UriFormatter class from the parts of the specified URI; a null URI leaves it empty.
		/// </summary>
		public UriFormatter(Uri uri) {
			Empty();
			if (uri == null)
				return;
			UseSSL = uri.Scheme == Uri.UriSchemeHttps;
			Host = uri.Host;
			Port = uri.Port;
			_strQuery = uri.Query;
			string strPath = uri.AbsolutePath.Trim('/');
			int index = strPath.IndexOf('/');
			Server = (index < 0) ? strPath : strPath.Substring(0, index);
			_strPath = (index < 0) ? String.Empty : strPath.Substring(index + 1);
			_bRequiresParsePath = true;
		}

		/// <summary>
		/// Initializes a new instance of the UriFormatter class as a copy of the specified address.
		/// </summary>
		public UriFormatter(UriFormatter uri) {
			UseSSL = uri.UseSSL;
			Host = uri.Host;
			Port = uri.Port;
			Server = uri.Server;
			// The copy parses its parts from the source's path text (built first when the source's
			// segments were changed), so a subclass's OnParsePath takes off what it took off there.
			if (uri._bRequiresRebuildPath)
				uri.OnBuildPath();
			_strPath = uri._strPath;
			_strQuery = uri._strQuery;
			_oSegments = new UriPathSegment[0];
			_bRequiresParsePath = true;
		}

		/// <summary>
		/// Gets or sets whether the address uses https rather than http.
		/// </summary>
		public bool UseSSL { get; set; }

		/// <summary>
		/// Gets or sets the host name.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Gets or sets the port; a port that is not positive or is the default of the scheme is left out of the text.
		/// </summary>
		public int Port { get; set; }

		/// <summary>
		/// Gets or sets the server, the first path segment (the virtual directory).
		/// </summary>
		public string Server { get; set; }

		/// <summary>
		/// Gets whether the path text has yet to be split into segments.
		/// </summary>
		public bool RequiresParsePath {
			get { return _bRequiresParsePath; }
		}

		/// <summary>
		/// Gets whether the segments were changed and the path text must be rebuilt from them.
		/// </summary>
		public bool RequiresRebuildPath {
			get { return _bRequiresRebuildPath; }
			protected set {
				if (_bRequiresRebuildPath != value) {
					_bRequiresRebuildPath = value;
					OnRequiresRebuildPathChanged();
				}
			}
		}

		/// <summary>
		/// Gets the segments of the path below the server, splitting the path text first if needed.
		/// </summary>
		public UriPathSegment[] PathSegments {
			get {
				CheckParsePath();
				return _oSegments;
			}
		}

		/// <summary>
		/// Sets the path segments without marking the path text for rebuilding.
		/// </summary>
		protected UriPathSegment[] PathSegmentsInternal {
			set { _oSegments = value; }
		}

		/// <summary>
		/// Gets or sets the text of the path below the server.
		/// </summary>
		protected string PathInternal {
			get { return _strPath; }
			set { _strPath = value; }
		}

		// The segment is handed out to be changed, so the path is rebuilt when next read.
		/// <summary>
		/// Returns the segment at the specified index, adding empty segments up to it, and marks the path text for rebuilding.
		/// </summary>
		protected UriPathSegment GetPathSegment(int index) {
			CheckParsePath();
			if (index >= _oSegments.Length) {
				var segments = new UriPathSegment[index + 1];
				_oSegments.CopyTo(segments, 0);
				for (int i=_oSegments.Length;i<=index;i++)
					segments[i] = new UriPathSegment(String.Empty);
				_oSegments = segments;
			}
			RequiresRebuildPath = true;
			return _oSegments[index];
		}

		/// <summary>
		/// Splits the path text into segments if that has not been done yet.
		/// </summary>
		protected void CheckParsePath() {
			if (_bRequiresParsePath) {
				_bRequiresParsePath = false;
				OnParsePath();
			}
		}

		/// <summary>
		/// Splits the path text into segments at each '/', skipping empty ones.
		/// </summary>
		protected virtual void OnParsePath() {
			_oSegments = UriPathSegment.FromArray(_strPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
		}

		internal virtual void OnRequiresRebuildPathChanged() {
		}

		/// <summary>
		/// Rebuilds the path text by joining the segments with '/'.
		/// </summary>
		protected virtual void OnBuildPath() {
			string strPath = String.Empty;
			foreach (var segment in _oSegments)
				strPath = UriPathSegment.AppendPath(strPath, segment.Segment);
			_strPath = strPath;
		}

		/// <summary>
		/// Clears the address: http, no host, port -1, and no server, path or query.
		/// </summary>
		public void Empty() {
			UseSSL = false;
			Host = null;
			Port = -1;
			Server = null;
			_strPath = String.Empty;
			_strQuery = null;
			_oSegments = new UriPathSegment[0];
			_bRequiresParsePath = false;
			RequiresRebuildPath = false;
		}

		/// <summary>
		/// Appends the specified segments to the path and marks the path text for rebuilding.
		/// </summary>
		public void AppendPath(UriPathSegment[] segments) {
			CheckParsePath();
			var result = new UriPathSegment[_oSegments.Length + segments.Length];
			_oSegments.CopyTo(result, 0);
			segments.CopyTo(result, _oSegments.Length);
			_oSegments = result;
			RequiresRebuildPath = true;
		}

		/// <summary>
		/// Returns the address as text, rebuilding the path from the segments first if they were changed.
		/// </summary>
		public override string ToString() {
			CheckParsePath();
			if (RequiresRebuildPath) {
				OnBuildPath();
				RequiresRebuildPath = false;
			}
			string strUri = (UseSSL ? "https://" : "http://") + Host;
			if (Port > 0 && Port != (UseSSL ? 443 : 80))
				strUri += ":" + Port;
			string strPath = String.IsNullOrEmpty(_strPath) ? Server : UriPathSegment.AppendPath(Server, _strPath);
			return UriPathSegment.AppendPath(strUri + "/", strPath) + _strQuery;
		}
	}
}
