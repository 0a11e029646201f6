using System.IO;

namespace Borland.Delphi
{
	/// <summary>
	/// A text file variable: its name, its FileMode and the stream that the device opened.
	/// </summary>
	public class Text
	{
		public string Filename;
		public ushort Mode;
		public TextReader Reader;
		public TextWriter Writer;
	}
}
