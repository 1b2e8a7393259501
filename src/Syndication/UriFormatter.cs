/*
 * Holds an http or https address as scheme, host, port, server (the first path segment, the virtual
 * directory) and the path segments below the server. The path below the server is kept as text and
 * split into segments only when they are first needed (OnParsePath). Changing the segments sets
 * RequiresRebuildPath, and the text is rebuilt from them (OnBuildPath) when the address is read.
 */
using System;

namespace Sage.Common.Syndication {
	public class UriFormatter {
		protected const string LocalHost = "localhost";

		string _strPath;
		string _strQuery;
		UriPathSegment[] _oSegments;
		bool _bRequiresParsePath;
		bool _bRequiresRebuildPath;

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

		public bool UseSSL { get; set; }

		public string Host { get; set; }

		public int Port { get; set; }

		public string Server { get; set; }

		public bool RequiresParsePath {
			get { return _bRequiresParsePath; }
		}

		public bool RequiresRebuildPath {
			get { return _bRequiresRebuildPath; }
			protected set {
				if (_bRequiresRebuildPath != value) {
					_bRequiresRebuildPath = value;
					OnRequiresRebuildPathChanged();
				}
			}
		}

		public UriPathSegment[] PathSegments {
			get {
				CheckParsePath();
				return _oSegments;
			}
		}

		protected UriPathSegment[] PathSegmentsInternal {
			set { _oSegments = value; }
		}

		protected string PathInternal {
			get { return _strPath; }
			set { _strPath = value; }
		}

		// The segment is handed out to be changed, so the path is rebuilt when next read.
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

		protected void CheckParsePath() {
			if (_bRequiresParsePath) {
				_bRequiresParsePath = false;
				OnParsePath();
			}
		}

		protected virtual void OnParsePath() {
			_oSegments = UriPathSegment.FromArray(_strPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
		}

		internal virtual void OnRequiresRebuildPathChanged() {
		}

		protected virtual void OnBuildPath() {
			string strPath = String.Empty;
			foreach (var segment in _oSegments)
				strPath = UriPathSegment.AppendPath(strPath, segment.Segment);
			_strPath = strPath;
		}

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

		public void AppendPath(UriPathSegment[] segments) {
			CheckParsePath();
			var result = new UriPathSegment[_oSegments.Length + segments.Length];
			_oSegments.CopyTo(result, 0);
			segments.CopyTo(result, _oSegments.Length);
			_oSegments = result;
			RequiresRebuildPath = true;
		}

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
