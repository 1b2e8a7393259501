/*
 * Writes a string to a stream as bytes, or reads a whole stream back into a string, in the chosen
 * TextEncoding. CSSSerializer and JsonSerializer reuse this code and differ only in the media type
 * they pass to the base class.
 */
using System;
using System.Text;
using System.IO;

namespace Sage.Common.Syndication {
	public class TextSerializer : MediaTypeSerializer, ITextSerializer {
		public TextSerializer() 
			: base(MediaType.Text) {
		}
	
		public TextSerializer(MediaType mediaType) 
			: base(mediaType) {
		}

		public void SaveToStream(string text, Stream stream, TextEncoding encoding) {
			byte[] bytes;
			switch (encoding) {
				case TextEncoding.Default:
					bytes = Encoding.Default.GetBytes(text);
					break;
				case TextEncoding.Unicode:
					bytes = Encoding.Unicode.GetBytes(text);
					break;
				case TextEncoding.UTF32:
					bytes = Encoding.UTF32.GetBytes(text);
					break;
				case TextEncoding.UTF7:
					bytes = Encoding.UTF7.GetBytes(text);
					break;
				case TextEncoding.UTF8:
					bytes = Encoding.UTF8.GetBytes(text);
					break;
				case TextEncoding.BigEndianUnicode:
					bytes = Encoding.BigEndianUnicode.GetBytes(text);
					break;
				default:
					// ASCII, and any value outside TextEncoding, is written as ASCII here and read
					// as ASCII in LoadFromStream.
					bytes = Encoding.ASCII.GetBytes(text);
					break;
			}
			stream.Write(bytes, 0, bytes.Length);
		}

		public string LoadFromStream(Stream stream, TextEncoding encoding) {
			byte[] buffer = new byte[4096];
			byte[] bytes = null;
			int length = 0;
			
			while (true) {
				int read = stream.Read(buffer, 0, buffer.Length);
				if (read == 0) 
					break;

				if (bytes == null)
					bytes = new byte[8192];
				
				// A read adds at most 4096 bytes, so one 8192-byte growth always makes room. For
				// example, length 8192 plus a read of 4096 grows the array to 16384.
				if (length + read > bytes.Length) {
					byte[] dest = new byte[bytes.Length + 8192];
					Array.Copy(bytes, 0, dest, 0, length);
					bytes = dest;
				}
				
				Array.Copy(buffer, 0, bytes, length, read);
				length += read;
			}
			
			// An empty stream never allocates the array and returns an empty string.
			if (length == 0) 
				return String.Empty;

			switch (encoding) {
				case TextEncoding.Default:
					return Encoding.Default.GetString(bytes, 0, length);
				case TextEncoding.Unicode:
					return Encoding.Unicode.GetString(bytes, 0, length);
				case TextEncoding.UTF32:
					return Encoding.UTF32.GetString(bytes, 0, length);
				case TextEncoding.UTF7:
					return Encoding.UTF7.GetString(bytes, 0, length);
				case TextEncoding.UTF8:
					return Encoding.UTF8.GetString(bytes, 0, length);
				case TextEncoding.BigEndianUnicode:
					return Encoding.BigEndianUnicode.GetString(bytes, 0, length);
				default:
					return Encoding.ASCII.GetString(bytes, 0, length);
			}
		}
	}

	public class CSSSerializer : TextSerializer, ICSSSerializer {
		public CSSSerializer()
			: base (MediaType.CSS) {
		}
	}

	public class JsonSerializer : TextSerializer, IJsonSerializer {
		public JsonSerializer()
			: base(MediaType.JSON) {
		}
	}
}
