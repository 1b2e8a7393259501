/*
 * Where local URIs point: plain http on port 80 of this machine, under the "sdata" virtual directory.
 */
namespace Sage.Common.Syndication {
	public static class Configuration {
		public const bool EnableSSL = false;
		public const int Port = 80;
		public const string Server = "sdata";
	}
}
