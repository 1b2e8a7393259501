/*
 * Where local URIs point: plain http on port 80 of this machine, under the "sdata" virtual directory.
 */
namespace Sage.Common.Syndication {
	/// <summary>
	/// Holds the scheme, port and virtual directory of local URIs.
	/// </summary>
	public static class Configuration {
		/// <summary>Whether local URIs use https.</summary>
		public const bool EnableSSL = false;
		/// <summary>The port of local URIs.</summary>
		public const int Port = 80;
		/// <summary>The virtual directory of local URIs.</summary>
		public const string Server = "sdata";
	}
}
