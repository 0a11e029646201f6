/*
 * Checks the small rules the handler relies on: ValLong's parsing and the position where it stops,
 * WStrCmp's ordinal ordering with null treated as empty, fallback to defaults when Session
 * settings are missing or unreadable, and drawing the border only while ShowBorder is set.
 */
using System.Drawing;
using System.Drawing.Imaging;
using BotVerifyASPNET;
using Xunit;
using DelphiSystem = Borland.Delphi.Units.System;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests
{
	[Fact]
	public void ValLongReadsAnIntegerAndWhereItStops()
	{
		int code = -1;
		// code is the 1-based position of the first character not read, or 0 when the whole string
		// parsed; "26pt" stops at 'p', position 3.
		Assert.Equal(26, DelphiSystem.ValLong("26pt", ref code));
		Assert.Equal(3, code);
		Assert.Equal(0, DelphiSystem.ValLong("pt", ref code));
		Assert.Equal(1, code);
		Assert.Equal(-12, DelphiSystem.ValLong("  -12", ref code));
		Assert.Equal(0, code);
		Assert.Equal(7, DelphiSystem.ValLong("+7", ref code));
		Assert.Equal(0, code);
		// An empty string stops at position 1, and a lone sign stops at 2 because the sign is
		// consumed first.
		Assert.Equal(0, DelphiSystem.ValLong("", ref code));
		Assert.Equal(1, code);
		Assert.Equal(0, DelphiSystem.ValLong("-", ref code));
		Assert.Equal(2, code);
	}

	[Fact]
	public void WStrCmpComparesOrdinallyWithNullAsEmpty()
	{
		Assert.Equal(0, DelphiSystem.WStrCmp(null, ""));
		Assert.Equal(0, DelphiSystem.WStrCmp("createimage", "createimage"));
		// The comparison is ordinal, so 'B' (66) sorts before 'a' (97).
		Assert.True(DelphiSystem.WStrCmp("B", "a") < 0);
		Assert.True(DelphiSystem.WStrCmp("createsound_button", "createsound") > 0);
		Assert.True(DelphiSystem.WStrCmp(null, "a") < 0);
	}

	[Fact]
	public void MissingSettingsTakeTheControlsDefaults()
	{
		Visitor visitor = new Visitor();
		// An unreadable ImageType and no other settings give jpg at 200 by 75 with six
		// alphanumerics, even with a mixed-case command.
		visitor.Session["BotVerify_ImageType"] = "abc";
		using (Image picture = Image.FromStream(visitor.Get("CreateImage").Body))
		{
			Assert.Equal(ImageFormat.Jpeg.Guid, picture.RawFormat.Guid);
			Assert.Equal(new Size(200, 75), picture.Size);
		}
		Assert.Matches("^[A-Z0-9]{6}$", (string)visitor.Session["BotVerify_ASPNET"]);
	}

	[Fact]
	public void BorderIsDrawnOnlyWhenShown()
	{
		Visitor visitor = new Visitor();
		BotVerify control = new BotVerify();
		control.ImageType = TImageType.png;
		control.Border_Width = 3;
		visitor.Render(control);
		using (Bitmap picture = new Bitmap(visitor.Get("createimage").Body))
		{
			// A 3-pixel border covers x=2 on the left edge and y=72 (75-3) on the bottom edge.
			Assert.Equal(Color.Black.ToArgb(), picture.GetPixel(2, 30).ToArgb());
			Assert.Equal(Color.Black.ToArgb(), picture.GetPixel(100, 72).ToArgb());
		}
		control.ShowBorder = false;
		visitor.Render(control);
		using (Bitmap picture = new Bitmap(visitor.Get("createimage").Body))
		{
			// Without a border, the corner pixel is not black.
			Assert.True(picture.GetPixel(0, 0).R > 100);
		}
	}
}
