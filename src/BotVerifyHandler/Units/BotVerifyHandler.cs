using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using BotVerifyASPNET;
using DelphiSystem = Borland.Delphi.Units.System;

namespace BotVerifyHandler.Units
{
	/// <summary>
	/// Draws the challenge picture, the button icons and the sound for the handler. Data carries
	/// bytes as a string, one char (0 to 255) per byte; each function returns the byte count.
	/// </summary>
	public sealed class BotVerifyHandler
	{
		const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		const string Digits = "0123456789";
		const int SampleRate = 8000;

		/// <summary>
		/// libgdiplus, which System.Drawing stands on under Mono, corrupts its memory when two
		/// threads draw at once, and the host answers requests on many threads: one picture is
		/// drawn at a time.
		/// </summary>
		private static readonly object FDrawing = new object();

		static BotVerifyHandler()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
			Initialize();
		}

		public static void Initialize()
		{
		}

		/// <summary>
		/// Draws Code (Text, or a new key of KeyLength characters in KeyStyle's set when Text is
		/// empty) on noise of the given Style and encodes it by ImageType. A setting passed as 0
		/// or "" takes the control's default. The registration is not checked here, so every
		/// picture carries the unregistered mark.
		/// </summary>
		public static int SaveToImage(string FontName, string FontStyle, string RegisterName, string RegisterKey, int ImageType, int FontSize, int KeyLength, int KeyStyle, int Style, int BorderWidth, int ImageWidth, int ImageHeight, bool ShowBorder, string Text, ref string Data, ref string Code)
		{
			int width = ImageWidth > 0 ? ImageWidth : 200;
			int height = ImageHeight > 0 ? ImageHeight : 75;
			Code = string.IsNullOrEmpty(Text) ? NewKey(KeyLength > 0 ? KeyLength : 6, KeyStyle) : Text;
			lock (FDrawing)
			{
				using (Bitmap picture = new Bitmap(width, height))
				{
					using (Graphics canvas = Graphics.FromImage(picture))
					{
						canvas.SmoothingMode = SmoothingMode.AntiAlias;
						canvas.Clear(Color.FromArgb(225 + DelphiSystem.Random(31), 225 + DelphiSystem.Random(31), 225 + DelphiSystem.Random(31)));
						DrawNoise(canvas, Style, width, height);
						using (Font font = new Font(string.IsNullOrEmpty(FontName) ? "Tahoma" : FontName, FontSize > 0 ? FontSize : 26, ToFontStyle(FontStyle)))
						{
							// Each character has a slot of its own, and moves a little inside it.
							float slot = (float)width / Code.Length;
							for (int i = 0; i < Code.Length; i++)
							{
								string character = Code[i].ToString();
								SizeF size = canvas.MeasureString(character, font);
								using (Brush brush = new SolidBrush(Color.FromArgb(DelphiSystem.Random(120), DelphiSystem.Random(120), DelphiSystem.Random(120))))
								{
									canvas.DrawString(character, font, brush, slot * i + (slot - size.Width) / 2 + DelphiSystem.Random(7) - 3, (height - size.Height) / 2 + DelphiSystem.Random(11) - 5);
								}
							}
						}
						int border = ShowBorder ? Math.Max(BorderWidth, 1) : 0;
						// The unregistered mark.
						using (Font markFont = new Font(FontFamily.GenericSansSerif, 7))
						{
							SizeF size = canvas.MeasureString("Demo", markFont);
							canvas.DrawString("Demo", markFont, Brushes.Gray, width - border - size.Width, height - border - size.Height);
						}
						for (int i = 0; i < border; i++)
						{
							canvas.DrawRectangle(Pens.Black, i, i, width - 1 - 2 * i, height - 1 - 2 * i);
						}
					}
					if (ImageType == (int)TImageType.swf)
					{
						return ToData(Flash(Save(picture, ImageFormat.Jpeg), width * 20, height * 20), ref Data);
					}
					ImageFormat format = ImageFormat.Jpeg;
					if (ImageType == (int)TImageType.gif)
					{
						format = ImageFormat.Gif;
					}
					if (ImageType == (int)TImageType.bmp)
					{
						format = ImageFormat.Bmp;
					}
					if (ImageType == (int)TImageType.png)
					{
						format = ImageFormat.Png;
					}
					return ToData(Save(picture, format), ref Data);
				}
			}
		}

		/// <summary>
		/// The 25 x 25 GIF of a button: 0 refresh, 1 sound. The icons' art is missing, so each is
		/// a plain placeholder square, the two in different colours.
		/// </summary>
		public static int SaveToBT(int Button, ref string Data)
		{
			lock (FDrawing)
			{
				using (Bitmap icon = new Bitmap(25, 25))
				{
					using (Graphics canvas = Graphics.FromImage(icon))
					{
						canvas.Clear(Button == 0 ? Color.SteelBlue : Color.SeaGreen);
					}
					return ToData(Save(icon, ImageFormat.Gif), ref Data);
				}
			}
		}

		/// <summary>
		/// A mono 8-bit PCM WAVE file that says Code one character after another, with a short
		/// silence between. The recorded voice is missing, so each character stands in as a tone
		/// whose pitch comes from the character.
		/// </summary>
		public static int SaveToWav(string Code, ref string Data)
		{
			MemoryStream samples = new MemoryStream();
			foreach (char character in Code)
			{
				double pitch = 200 + (character % 64) * 20;
				for (int i = 0; i < SampleRate * 3 / 10; i++)
				{
					samples.WriteByte((byte)(128 + 100 * Math.Sin(2 * Math.PI * pitch * i / SampleRate)));
				}
				for (int i = 0; i < SampleRate / 10; i++)
				{
					samples.WriteByte(128);
				}
			}
			byte[] pcm = samples.ToArray();
			BinaryWriter wave = new BinaryWriter(new MemoryStream());
			wave.Write(Encoding.ASCII.GetBytes("RIFF"));
			wave.Write(36 + pcm.Length);
			wave.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			wave.Write(16);
			wave.Write((short)1);
			wave.Write((short)1);
			wave.Write(SampleRate);
			wave.Write(SampleRate);
			wave.Write((short)1);
			wave.Write((short)8);
			wave.Write(Encoding.ASCII.GetBytes("data"));
			wave.Write(pcm.Length);
			wave.Write(pcm);
			return ToData(((MemoryStream)wave.BaseStream).ToArray(), ref Data);
		}

		public static byte[] ArrOfByte(string Data, int Size)
		{
			byte[] result = new byte[Size];
			for (int i = 0; i < Size; i++)
			{
				result[i] = (byte)Data[i];
			}
			return result;
		}

		private static string NewKey(int KeyLength, int KeyStyle)
		{
			string characters = Letters + Digits;
			if (KeyStyle == (int)TKeyStyle.Alpha)
			{
				characters = Letters;
			}
			if (KeyStyle == (int)TKeyStyle.Numeric)
			{
				characters = Digits;
			}
			StringBuilder key = new StringBuilder();
			for (int i = 0; i < KeyLength; i++)
			{
				key.Append(characters[DelphiSystem.Random(characters.Length)]);
			}
			return key.ToString();
		}

		/// <summary>
		/// The style codes as Render joins them, such as "B,I".
		/// </summary>
		private static FontStyle ToFontStyle(string Codes)
		{
			FontStyle result = FontStyle.Regular;
			string codes = (Codes ?? "").ToUpper();
			if (codes.Contains("B"))
			{
				result |= FontStyle.Bold;
			}
			if (codes.Contains("I"))
			{
				result |= FontStyle.Italic;
			}
			if (codes.Contains("U"))
			{
				result |= FontStyle.Underline;
			}
			return result;
		}

		/// <summary>
		/// Style 1 draws lines, 2 dots and 3 a grid; 0 or any other number one of those at random.
		/// </summary>
		private static void DrawNoise(Graphics Canvas, int Style, int Width, int Height)
		{
			if (Style < 1 || Style > 3)
			{
				Style = 1 + DelphiSystem.Random(3);
			}
			using (Pen pen = new Pen(Color.FromArgb(120 + DelphiSystem.Random(80), 120 + DelphiSystem.Random(80), 120 + DelphiSystem.Random(80))))
			{
				if (Style == 1)
				{
					for (int i = 0; i < 12; i++)
					{
						Canvas.DrawLine(pen, DelphiSystem.Random(Width), DelphiSystem.Random(Height), DelphiSystem.Random(Width), DelphiSystem.Random(Height));
					}
				}
				if (Style == 2)
				{
					for (int i = 0; i < Width * Height / 12; i++)
					{
						Canvas.FillRectangle(pen.Brush, DelphiSystem.Random(Width), DelphiSystem.Random(Height), 2, 2);
					}
				}
				if (Style == 3)
				{
					for (int x = DelphiSystem.Random(10); x < Width; x += 10)
					{
						Canvas.DrawLine(pen, x, 0, x, Height);
					}
					for (int y = DelphiSystem.Random(10); y < Height; y += 10)
					{
						Canvas.DrawLine(pen, 0, y, Width, y);
					}
				}
			}
		}

		private static byte[] Save(Image Picture, ImageFormat Format)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				Picture.Save(stream, Format);
				return stream.ToArray();
			}
		}

		private static int ToData(byte[] Bytes, ref string Data)
		{
			char[] characters = new char[Bytes.Length];
			for (int i = 0; i < Bytes.Length; i++)
			{
				characters[i] = (char)Bytes[i];
			}
			Data = new string(characters);
			return Bytes.Length;
		}

		/// <summary>
		/// An uncompressed one-frame SWF (version 6) of Width x Height twips that shows the JPEG:
		/// the picture is a rectangle filled with it as a clipped bitmap, scaled from pixels to
		/// twips.
		/// </summary>
		private static byte[] Flash(byte[] Jpeg, int Width, int Height)
		{
			SwfWriter bitmap = new SwfWriter();
			bitmap.Write((short)1);
			bitmap.Write(Jpeg);
			SwfWriter shape = new SwfWriter();
			shape.Write((short)2);
			shape.Rect(Width, Height);
			// One fill style, a clipped bitmap of id 1 with the matrix scale 20 (16.16 fixed).
			shape.Write((byte)1);
			shape.Write((byte)0x41);
			shape.Write((short)1);
			int scaleBits = SwfWriter.SignedBits(20 << 16);
			shape.Bits(1, 1);
			shape.Bits(scaleBits, 5);
			shape.Bits(20 << 16, scaleBits);
			shape.Bits(20 << 16, scaleBits);
			shape.Bits(0, 1);
			shape.Bits(0, 5);
			shape.Align();
			// No line style; one fill bit, no line bits.
			shape.Write((byte)0);
			shape.Bits(1, 4);
			shape.Bits(0, 4);
			// Move to the origin with fill style 1, then go round the rectangle clockwise.
			shape.Bits(0x05, 6);
			shape.Bits(1, 5);
			shape.Bits(0, 1);
			shape.Bits(0, 1);
			shape.Bits(1, 1);
			int edgeBits = SwfWriter.SignedBits(Math.Max(Width, Height));
			int[] edges = { Width, 0, 0, Height, -Width, 0, 0, -Height };
			for (int i = 0; i < edges.Length; i += 2)
			{
				shape.Bits(3, 2);
				shape.Bits(edgeBits - 2, 4);
				shape.Bits(1, 1);
				shape.Bits(edges[i], edgeBits);
				shape.Bits(edges[i + 1], edgeBits);
			}
			shape.Bits(0, 6);
			shape.Align();
			SwfWriter movie = new SwfWriter();
			movie.Rect(Width, Height);
			movie.Write((short)(12 << 8));
			movie.Write((short)1);
			movie.Tag(9, new byte[] { 255, 255, 255 });
			movie.Tag(21, bitmap.ToArray());
			movie.Tag(2, shape.ToArray());
			movie.Tag(26, new byte[] { 2, 1, 0, 2, 0 });
			movie.Tag(1, new byte[0]);
			movie.Tag(0, new byte[0]);
			byte[] body = movie.ToArray();
			SwfWriter file = new SwfWriter();
			file.Write(Encoding.ASCII.GetBytes("FWS"));
			file.Write((byte)6);
			file.Write(8 + body.Length);
			file.Write(body);
			return file.ToArray();
		}

		/// <summary>
		/// Writes an SWF's little-endian values and its bit fields, most significant bit first.
		/// </summary>
		private sealed class SwfWriter : BinaryWriter
		{
			private int FBits;
			private int FBitCount;

			public SwfWriter()
				: base(new MemoryStream())
			{
			}

			public static int SignedBits(int Value)
			{
				int result = 1;
				while (Value >= 1 << (result - 1) || Value < -(1 << (result - 1)))
				{
					result++;
				}
				return result;
			}

			public void Bits(int Value, int Count)
			{
				for (int i = Count - 1; i >= 0; i--)
				{
					FBits = (FBits << 1) | ((Value >> i) & 1);
					if (++FBitCount == 8)
					{
						Write((byte)FBits);
						FBits = 0;
						FBitCount = 0;
					}
				}
			}

			public void Align()
			{
				if (FBitCount > 0)
				{
					Bits(0, 8 - FBitCount);
				}
			}

			public void Rect(int Width, int Height)
			{
				int bits = SignedBits(Math.Max(Width, Height));
				Bits(bits, 5);
				Bits(0, bits);
				Bits(Width, bits);
				Bits(0, bits);
				Bits(Height, bits);
				Align();
			}

			public void Tag(int Code, byte[] Body)
			{
				if (Body.Length < 0x3F)
				{
					Write((short)(Code << 6 | Body.Length));
				}
				else
				{
					Write((short)(Code << 6 | 0x3F));
					Write(Body.Length);
				}
				Write(Body);
			}

			public byte[] ToArray()
			{
				return ((MemoryStream)BaseStream).ToArray();
			}
		}
	}
}
