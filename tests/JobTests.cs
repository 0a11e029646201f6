/*
 * Drives the BotVerify control and its handler end to end. A Visitor renders the control, which
 * stores its settings as strings in the visitor's Session, and then asks the handler for commands
 * such as createimage, createflash, createsound and the two button pictures, reading back the
 * bytes each one answers. The picture command must come before the sound or the check, since it is
 * what puts the code under BotVerify_ASPNET in the Session. Answers are opened as images, or their
 * SWF and WAV headers are parsed byte by byte. The last tests cover the font and style lists and
 * the class-reference helpers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Borland.Delphi;
using BotVerifyASPNET;
using Xunit;

/// <summary>
/// One test a job, through the control and the handler as a site joins them.
/// </summary>
public class JobTests
{
	[Fact]
	public void ControlRendersThePictureTheButtonsAndItsSettings()
	{
		// One Visitor is reused, so the second render writes into the same Session as the first.
		Visitor visitor = new Visitor();
		BotVerify control = new BotVerify();
		control.KeyLength = 8;
		string markup = visitor.Render(control);
		// Without size settings the picture is 200 by 75 and its source is the createimage
		// command.
		Assert.Contains("<img id=\"botverify_asp_image\" width=\"200\" height=\"75\" src=\"BotVerify.aspx?cmd=createimage&bot=0\">", markup);
		Assert.Contains("src=\"BotVerify.aspx?cmd=createrefresh_button\"", markup);
		Assert.Contains("src=\"BotVerify.aspx?cmd=createsound_button\"", markup);
		Assert.Contains("function Botverify_refresh_captcha()", markup);
		// KeyLength 8 is stored as the string "8"; font settings never set here still get stored
		// as Tahoma, B and 26.
		Assert.Equal("8", visitor.Session["BotVerify_KeyLength"]);
		Assert.Equal("Tahoma", visitor.Session["BotVerify_FontName"]);
		Assert.Equal("B", visitor.Session["BotVerify_FontStyle"]);
		Assert.Equal("26", visitor.Session["BotVerify_FontSize"]);

		// With swf and both buttons off, the markup uses an embed in place of an img, and it has
		// no script and no button addresses.
		control = new BotVerify();
		control.ImageType = TImageType.swf;
		control.show_refresh_button = false;
		control.show_sound_button = false;
		markup = visitor.Render(control);
		Assert.Contains("<embed src=\"BotVerify.aspx?cmd=createflash&bot=0\" width=\"200\" height=\"75\">", markup);
		Assert.DoesNotContain("cmd=createimage", markup);
		Assert.DoesNotContain("<script", markup);
		Assert.DoesNotContain("_button", markup);
		// swf is stored as its enum number, 4, after jpg, gif, bmp and png.
		Assert.Equal("4", visitor.Session["BotVerify_ImageType"]);
	}

	[Theory]
	[InlineData(TImageType.jpg, TKeyStyle.AlphaNumeric, 6, 200, 75, "^[A-Z0-9]{6}$")]
	[InlineData(TImageType.gif, TKeyStyle.Alpha, 4, 120, 50, "^[A-Z]{4}$")]
	[InlineData(TImageType.bmp, TKeyStyle.Numeric, 9, 300, 60, "^[0-9]{9}$")]
	[InlineData(TImageType.png, TKeyStyle.Alpha, 5, 160, 90, "^[A-Z]{5}$")]
	public void CreateImageAnswersThePictureAndKeepsItsCode(TImageType imageType, TKeyStyle keyStyle, int keyLength, int width, int height, string pattern)
	{
		Visitor visitor = new Visitor();
		BotVerify control = new BotVerify();
		control.ImageType = imageType;
		control.KeyStyle = keyStyle;
		control.KeyLength = keyLength;
		control.ImageWidth = width;
		control.ImageHeight = height;
		visitor.Render(control);
		using (Image picture = Image.FromStream(visitor.Get("createimage").Body))
		{
			// This array is indexed by the enum value, so jpg 0, gif 1, bmp 2 and png 3 must keep
			// this order.
			ImageFormat[] formats = { ImageFormat.Jpeg, ImageFormat.Gif, ImageFormat.Bmp, ImageFormat.Png };
			Assert.Equal(formats[(int)imageType].Guid, picture.RawFormat.Guid);
			Assert.Equal(new Size(width, height), picture.Size);
		}
		// The kept code follows the key style and length, for example nine digits for Numeric with
		// length 9.
		Assert.Matches(pattern, (string)visitor.Session["BotVerify_ASPNET"]);
	}

	[Fact]
	public void CreateFlashAnswersAnSwfThatCarriesThePicture()
	{
		Visitor visitor = new Visitor();
		BotVerify control = new BotVerify();
		control.ImageType = TImageType.swf;
		visitor.Render(control);
		Visitor.Answer answer = visitor.Get("createflash");
		byte[] swf = answer.Body.ToArray();
		Assert.Equal("application/x-shockwave-flash", answer.ContentType);
		// FWS is the uncompressed SWF signature, byte 3 is the version, and bytes 4 to 7 hold the
		// little-endian total length, which must equal the array length.
		Assert.Equal("FWS", Encoding.ASCII.GetString(swf, 0, 3));
		Assert.Equal(6, swf[3]);
		Assert.Equal(swf.Length, BitConverter.ToInt32(swf, 4));
		// The frame size, in twips: 5 bits give the field width, then Xmin, Xmax, Ymin, Ymax.
		int bits = swf[8] >> 3;
		// Reads the field at the given index MSB first, starting at bit 5 of byte 8; index 1 is
		// Xmax and index 3 is Ymax, and it reads them as unsigned, as these positive sizes allow.
		Func<int, int> field = index =>
		{
			int value = 0;
			for (int bit = 5 + index * bits; bit < 5 + (index + 1) * bits; bit++)
			{
				value = (value << 1) | ((swf[8 + bit / 8] >> (7 - bit % 8)) & 1);
			}
			return value;
		};
		// There are 20 twips to a pixel, so a width of 200 gives 4000 and a height of 75 gives
		// 1500.
		Assert.Equal(200 * 20, field(1));
		Assert.Equal(75 * 20, field(3));
		StringBuilder tags = new StringBuilder();
		// Skips the bit-packed rectangle, rounded up to whole bytes, then 4 bytes of frame rate
		// and frame count; with 13-bit fields, 5+52=57 bits take 8 bytes, so the first tag starts
		// at byte 20.
		int position = 8 + (5 + 4 * bits + 7) / 8 + 4;
		while (position < swf.Length)
		{
			// The upper 10 bits are the tag code and the lower 6 bits the length; 0x3F means a
			// 32-bit length follows.
			int header = BitConverter.ToUInt16(swf, position);
			int length = header & 0x3F;
			position += 2;
			if (length == 0x3F)
			{
				length = BitConverter.ToInt32(swf, position);
				position += 4;
			}
			tags.Append(header >> 6).Append(' ');
			if (header >> 6 == 21)
			{
				// Tag 21 carries the picture after a two-byte id, so the JPEG is the tag body less
				// those two bytes.
				using (Image picture = Image.FromStream(new MemoryStream(swf, position + 2, length - 2)))
				{
					Assert.Equal(ImageFormat.Jpeg.Guid, picture.RawFormat.Guid);
					Assert.Equal(new Size(200, 75), picture.Size);
				}
			}
			position += length;
		}
		// Tag codes appear in file order, ending with the end tag 0.
		Assert.Equal("9 21 2 26 1 0 ", tags.ToString());
		Assert.Matches("^[A-Z0-9]{6}$", (string)visitor.Session["BotVerify_ASPNET"]);
	}

	[Fact]
	public void ButtonsAreTwoDifferentGifs()
	{
		Visitor visitor = new Visitor();
		// The buttons are served without any render, so they depend on no Session setting.
		using (Bitmap refresh = new Bitmap(visitor.Get("createrefresh_button").Body))
		using (Bitmap sound = new Bitmap(visitor.Get("createsound_button").Body))
		{
			Assert.Equal(ImageFormat.Gif.Guid, refresh.RawFormat.Guid);
			Assert.Equal(ImageFormat.Gif.Guid, sound.RawFormat.Guid);
			Assert.Equal(new Size(25, 25), refresh.Size);
			Assert.Equal(new Size(25, 25), sound.Size);
			// The centre pixels differ, so the two answers are not the same picture.
			Assert.NotEqual(refresh.GetPixel(12, 12), sound.GetPixel(12, 12));
		}
	}

	[Fact]
	public void CreateSoundAnswersAWaveOfTheKeptCode()
	{
		Func<int, byte[]> sound = keyLength =>
		{
			Visitor visitor = new Visitor();
			BotVerify control = new BotVerify();
			control.KeyLength = keyLength;
			visitor.Render(control);
			// createimage is what keeps the code that the sound then spells.
			visitor.Get("createimage");
			Visitor.Answer answer = visitor.Get("createsound");
			Assert.Equal("audio/x-wav", answer.ContentType);
			return answer.Body.ToArray();
		};
		byte[] shorter = sound(3), longer = sound(7);
		Assert.Equal("RIFF", Encoding.ASCII.GetString(shorter, 0, 4));
		Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(shorter, 8, 8));
		// The RIFF size leaves out its own 8-byte header, and the data size at offset 40 counts
		// everything after the 44-byte header.
		Assert.Equal(shorter.Length - 8, BitConverter.ToInt32(shorter, 4));
		Assert.Equal("data", Encoding.ASCII.GetString(shorter, 36, 4));
		Assert.Equal(shorter.Length - 44, BitConverter.ToInt32(shorter, 40));
		// Sample data grows in step with the key length: if each character gives N bytes, length 3
		// gives 3N and length 7 gives 7N, and 7·3N equals 3·7N.
		Assert.Equal(7 * (shorter.Length - 44), 3 * (longer.Length - 44));
	}

	[Fact]
	public void IsValidateAcceptsTheKeptCodeOnceInAnyCase()
	{
		Visitor visitor = new Visitor();
		visitor.Render(new BotVerify());
		visitor.Get("createimage");
		string code = (string)visitor.Session["BotVerify_ASPNET"];
		// A lower-cased code is accepted, and checking the same code again fails because the first
		// check used it up.
		Assert.True(visitor.Check(new BotVerify(), code.ToLower()));
		Assert.False(visitor.Check(new BotVerify(), code));

		visitor.Get("createimage");
		code = (string)visitor.Session["BotVerify_ASPNET"];
		// A wrong guess is refused, and after it the right code is refused too, so a failed check
		// also spends the code.
		Assert.False(visitor.Check(new BotVerify(), code + "X"));
		Assert.False(visitor.Check(new BotVerify(), code));
		// A fresh visitor has no kept code, and an empty answer is refused.
		Assert.False(new Visitor().Check(new BotVerify(), ""));
	}

	[Fact]
	public void FontAndStyleListsAreBuilt()
	{
		BotVerify control = new BotVerify();
		control.AddFont("Arial", 20);
		control.ClearFont();
		control.AddFont("Arial", 20);
		control.AddFont("Tahoma", 26);
		// Each AddFont appends "#name=size", and ClearFont drops what came before.
		Assert.Equal("#Arial=20#Tahoma=26", control.FFontList);
		control.AddStyle(3);
		control.ClearStyle();
		control.AddStyle(3);
		control.AddStyle(5);
		Assert.Equal("#3#5", control.FStyleList);
	}

	[Fact]
	public void ClassReferencesAnswerForTheirClasses()
	{
		object error = EEndOfFile.EndOfFileMetaclass.Instance.CreateInstance("end");
		Assert.IsType<EEndOfFile>(error);
		Assert.Equal("end", ((Exception)error).Message);
		// EEndOfFile's parent is ERuntimeError, inheritance holds only upward, and the chain
		// reaches Exception.
		Assert.Same(ERuntimeError.RuntimeErrorMetaclass.Prototype, TObjectHelper.ClassParent(EEndOfFile.EndOfFileMetaclass.Instance));
		Assert.True(TObjectHelper.InheritsFrom(EEndOfFile.EndOfFileMetaclass.Instance, ERuntimeError.RuntimeErrorMetaclass.Prototype));
		Assert.False(TObjectHelper.InheritsFrom(ERuntimeError.RuntimeErrorMetaclass.Prototype, EEndOfFile.EndOfFileMetaclass.Instance));
		Assert.Equal("Exception", TObjectHelper.ClassName(TObjectHelper.ClassParent(ERuntimeError.RuntimeErrorMetaclass.Prototype)));

		BotVerifyHandler.BotVerify.BotVerifyClassRef handler = BotVerifyHandler.BotVerify.BotVerifyClassRef.Prototype;
		Assert.IsType<BotVerifyHandler.BotVerify>(handler.CreateInstance());
		Assert.Equal("BotVerify", BotVerifyHandler.BotVerify.ClassName(handler));
		// ClassNameIs ignores case, as MethodAddress does below.
		Assert.True(BotVerifyHandler.BotVerify.ClassNameIs(handler, "botverify"));
		Assert.Equal("Object", TObjectHelper.ClassName(BotVerifyHandler.BotVerify.ClassParent(handler)));
		// Object is the root, so its parent is null.
		Assert.Null(TObjectHelper.ClassParent(BotVerifyHandler.BotVerify.ClassParent(handler)));
		Assert.False(BotVerifyHandler.BotVerify.InheritsFrom(handler, ERuntimeError.RuntimeErrorMetaclass.Prototype));
		// A lower-case lookup finds ProcessRequest, MethodName gives back the declared name, and
		// an unknown name gives null.
		Assert.Equal("ProcessRequest", BotVerifyHandler.BotVerify.MethodName(handler, BotVerifyHandler.BotVerify.MethodAddress(handler, "processrequest")));
		Assert.Null(BotVerifyHandler.BotVerify.MethodAddress(handler, "NoSuchMethod"));
		Assert.Equal(typeof(BotVerifyHandler.BotVerify), TObjectHelper.ClassInfo(new BotVerifyHandler.BotVerify().ClassType()));

		BotVerify control = new BotVerify();
		Assert.Equal(6, TObjectHelper.FieldAddress(control, "fkeylength"));
		// An unknown field name gives null.
		Assert.Null(TObjectHelper.FieldAddress(control, "FNoSuchField"));
	}
}
