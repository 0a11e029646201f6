/*
 * Renders a verification image widget as HTML and checks a visitor's typed answer against a key
 * held in session state. Render writes an image, or a Flash object when the image type is swf,
 * whose URLs point at FURLBotVerify with cmd query values. It adds optional refresh and sound
 * links backed by JavaScript from ShowJavascript, then copies the font and image settings into
 * BotVerify_* session entries. IsValidate reads the expected key from the BotVerify_ASPNET session
 * entry, compares without regard to case and clears the entry. The designer-facing properties wrap
 * public fields, and the enum-typed ones keep a parallel int field in step.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BotVerifyASPNET
{
	[Borland.Delphi.TUnitName("BotVerifyASPNET")]
	public class BotVerify : WebControl, IDisposable
	{
		public string FKeyData;
		public System.Drawing.Font FFontName;
		public string FFontStyle;
		public string FRegisterName;
		public string FRegisterKey;
		public TImageType FImageTypeT;
		public string FImageTypeStr;
		public int FFontSize;
		public int FKeyLength;
		public int FKeyStyle;
		public TKeyStyle FTKeyStyle;
		public int FStyle;
		public int FBorderWidth;
		public bool FShowBorder;
		public string FFontList;
		public string FStyleList;
		public int FImageType;
		public string FURLBotVerify;
		public bool Fshow_sound_button;
		public bool Fshow_refresh_button;
		public int FImageHeight;
		public int FImageWidth;
		protected internal bool Disposed_;

		protected override void Render(HtmlTextWriter Output)
		{
			// Bold, italic and underline are joined with commas: bold plus underline gives "B,U",
			// while italic alone gives ",I".
			string fontStyle = "";
			if (Font.Bold)
			{
				fontStyle = "B";
			}
			if (Font.Italic)
			{
				fontStyle += ",I";
			}
			if (Font.Underline)
			{
				fontStyle += ",U";
			}
			// The script is emitted only when a button that calls its functions is shown.
			if (Fshow_refresh_button || Fshow_sound_button)
			{
				Output.Write("<script language=JavaScript><!--\r");
				Output.Write(ShowJavascript(FURLBotVerify));
				Output.Write("//--></script>\r");
			}
			Output.Write("<table border=\"0\" cellspacing=\"0\" cellpadding=\"0\" id=\"botverify_asp_table\">\r");
			Output.Write("<tr>\r");
			// Any image type other than swf is shown as a plain img tag; its src ends in bot=0 so
			// the refresh script can replace that value.
			if (FImageType != (int)TImageType.swf)
			{
				Output.Write("<td rowspan=2><img id=\"botverify_asp_image\" width=\"" + FImageWidth.ToString() + "\" height=\"" + FImageHeight.ToString() + "\" src=\"" + FURLBotVerify + "?cmd=createimage&bot=0\"></td>\r");
			}
			else
			{
				// Flash output nests an embed inside an object, both pointing at the createflash
				// command with the same width and height.
				Output.Write("<td rowspan=2><div id=\"botverify_asp_flash\"><object width=\"" + FImageWidth.ToString() + "\" height=\"" + FImageHeight.ToString() + "\">");
				Output.Write("<param name=\"movie\" value=\"" + FURLBotVerify + "?cmd=createflash&bot=0\">");
				Output.Write("<embed src=\"" + FURLBotVerify + "?cmd=createflash&bot=0\" width=\"" + FImageWidth.ToString() + "\" height=\"" + FImageHeight.ToString() + "\">");
				Output.Write("</embed></object></div>");
				Output.Write("</td>\r");
			}
			Output.Write("<td>\r");
			// The refresh link calls Botverify_refresh_captcha from ShowJavascript.
			if (Fshow_refresh_button)
			{
				Output.Write("<a href=\"javascript:Botverify_refresh_captcha()\"><img src=\"" + FURLBotVerify + "?cmd=createrefresh_button\" width=\"25\" height=\"25\" hspace=\"8\" align=\"absmiddle\" border=0></a>\r");
			}
			Output.Write("</td></tr>\r");
			Output.Write("<tr><td>\r");
			if (Fshow_sound_button)
			{
				// The empty Botverify_asp_sound div is where Botverify_play_sound injects its
				// player, and the onclick returns false so the href is not followed.
				Output.Write("<div id=\"Botverify_asp_sound\"></div><a href=\"" + FURLBotVerify + "?cmd=createsound\" OnClick=\"Botverify_play_sound(); return false;\"><img src=\"" + FURLBotVerify + "?cmd=createsound_button\" width=\"25\" height=\"25\" hspace=\"8\" align=\"absmiddle\" border=0></a>");
			}
			Output.Write("</td></tr></table>\r");
			// Every session value is stored as a string, and any exception during these writes is
			// swallowed, which leaves the HTML already written in place.
			try
			{
				this.Context.Session["BotVerify_FontStyle"] = fontStyle;
				this.Context.Session["BotVerify_FontName"] = Font.Name;
				// The font size passes through ParseFontSize, which substitutes 26 when the text
				// does not yield a nonzero number.
				this.Context.Session["BotVerify_FontSize"] = ParseFontSize(Font.Size.ToString()).ToString();
				this.Context.Session["BotVerify_RegisterName"] = FRegisterName;
				this.Context.Session["BotVerify_RegisterKey"] = FRegisterKey;
				this.Context.Session["BotVerify_ImageType"] = FImageType.ToString();
				this.Context.Session["BotVerify_KeyLength"] = FKeyLength.ToString();
				this.Context.Session["BotVerify_KeyStyle"] = FKeyStyle.ToString();
				this.Context.Session["BotVerify_Style"] = FStyle.ToString();
				this.Context.Session["BotVerify_BorderWidth"] = FBorderWidth.ToString();
				this.Context.Session["BotVerify_ShowBorder"] = FShowBorder.ToString();
				this.Context.Session["BotVerify_ImageWidth"] = FImageWidth.ToString();
				this.Context.Session["BotVerify_ImageHeight"] = FImageHeight.ToString();
			}
			catch (Exception)
			{
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Defaults are a jpg image of 200 by 75, a six-character alphanumeric key, bold Tahoma at
		/// 26, both buttons and the border shown, and BotVerify.aspx as the handler URL.
		/// </summary>
		public BotVerify()
		{
			FImageTypeT = TImageType.jpg;
			FImageType = (int)FImageTypeT;
			FTKeyStyle = TKeyStyle.AlphaNumeric;
			FKeyStyle = (int)FTKeyStyle;
			FURLBotVerify = "";
			Fshow_sound_button = true;
			Fshow_refresh_button = true;
			FShowBorder = true;
			FImageHeight = 75;
			FKeyLength = 6;
			FImageWidth = 200;
			Font.Name = "Tahoma";
			Font.Bold = true;
			Font.Size = new FontUnit(26);
			FFontStyle = "B";
			FFontSize = 26;
			FURLBotVerify = "BotVerify.aspx";
			FRegisterName = "Demo";
		}

		public new virtual void Dispose()
		{
			// Disposed_ ensures base.Dispose runs only on the first call.
			if (!Disposed_)
			{
				base.Dispose();
				Disposed_ = true;
			}
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[DefaultValue("jpg")]
		[Description("The property for indicating the image format.")]
		public TImageType ImageType
		{
			get
			{
				return FImageTypeT;
			}
			[param: In]
			set
			{
				// The setter keeps three fields in step: the enum, its int value used by Render
				// and the session, and a text name.
				FImageTypeT = value;
				FImageType = (int)value;
				// "jpeg" is the fallback text for any value not matched below; png, for example,
				// ends as "png".
				FImageTypeStr = "jpeg";
				if (FImageTypeT == TImageType.jpg)
				{
					FImageTypeStr = "jpg";
				}
				if (FImageTypeT == TImageType.gif)
				{
					FImageTypeStr = "gif";
				}
				if (FImageTypeT == TImageType.bmp)
				{
					FImageTypeStr = "bmp";
				}
				if (FImageTypeT == TImageType.png)
				{
					FImageTypeStr = "png";
				}
				if (FImageTypeT == TImageType.swf)
				{
					FImageTypeStr = "swf";
				}
			}
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[Description("Numeric value specifying the border width of the resulting image.")]
		public int Border_Width
		{
			get
			{
				return FBorderWidth;
			}
			set
			{
				FBorderWidth = value;
			}
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[DefaultValue((byte)75)]
		[Description("Numeric value specifying the Height of the resulting image.")]
		public int ImageHeight
		{
			get
			{
				return FImageHeight;
			}
			set
			{
				FImageHeight = value;
			}
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[DefaultValue((byte)200)]
		[Description("Numeric value specifying the Width of the resulting image.")]
		public int ImageWidth
		{
			get
			{
				return FImageWidth;
			}
			set
			{
				FImageWidth = value;
			}
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[DefaultValue((byte)6)]
		[Description("Numeric value specifying the length of key string. (Default value is 6)")]
		public int KeyLength
		{
			get
			{
				return FKeyLength;
			}
			set
			{
				FKeyLength = value;
			}
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[DefaultValue(TKeyStyle.AlphaNumeric)]
		[Description("Numeric value indicating the Key format (Default value is AlphaNumeric).")]
		public TKeyStyle KeyStyle
		{
			get
			{
				return FTKeyStyle;
			}
			set
			{
				// FKeyStyle holds the int form that Render writes to the session.
				FTKeyStyle = value;
				FKeyStyle = (int)FTKeyStyle;
			}
		}

		public string Get_KeyValue()
		{
			return FKeyData;
		}

		public void Set_KeyValue([In] string Value)
		{
			FKeyData = Value;
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Registration")]
		[DefaultValue("")]
		[Description("if you already registered this product, input your registration key here.")]
		public string RegisterKey
		{
			get
			{
				return FRegisterKey;
			}
			[param: In]
			set
			{
				FRegisterKey = value;
			}
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Registration")]
		[DefaultValue("Demo")]
		[Description("if you already registered this product, input your name (company name or customer name) here.")]
		public string RegisterName
		{
			get
			{
				return FRegisterName;
			}
			[param: In]
			set
			{
				FRegisterName = value;
			}
		}

		/// <summary>
		/// Image_Style reads and writes FStyle through these two methods.
		/// </summary>
		public int Get_Style()
		{
			return FStyle;
		}

		public void Set_Style(int Value)
		{
			FStyle = Value;
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[DefaultValue(true)]
		[Description("Enable or disable show border of the resulting image.")]
		public bool ShowBorder
		{
			get
			{
				return FShowBorder;
			}
			set
			{
				FShowBorder = value;
			}
		}

		public string Get_FontStyle()
		{
			return FFontStyle;
		}

		public void Set_FontStyle([In] string Value)
		{
			FFontStyle = Value;
		}

		public System.Drawing.Font Get_FontName()
		{
			return FFontName;
		}

		public void Set_FontName([In] System.Drawing.Font Value)
		{
			FFontName = Value;
		}

		public int Get_FontSize()
		{
			return FFontSize;
		}

		public void Set_FontSize(int Value)
		{
			FFontSize = Value;
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[DefaultValue(true)]
		public bool show_sound_button
		{
			get
			{
				return Fshow_sound_button;
			}
			set
			{
				Fshow_sound_button = value;
			}
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[DefaultValue(true)]
		public bool show_refresh_button
		{
			get
			{
				return Fshow_refresh_button;
			}
			set
			{
				Fshow_refresh_button = value;
			}
		}

		public bool IsValidate([In] string InputStr)
		{
			// A missing session entry becomes an empty string, which always fails the check.
			object storedKey = this.Page.Session["BotVerify_ASPNET"];
			// Both sides are upper-cased, so case is ignored; once a key is stored, a null
			// InputStr throws from ToUpper.
			string key = storedKey == null ? "" : storedKey.ToString();
			// The check is accepted only when WStrCmp returns 0.
			bool result = key != "" && Borland.Delphi.Units.System.WStrCmp(InputStr.ToUpper(), key.ToUpper()) == 0;
			// The entry is cleared whether or not the check passed, so each stored key allows a
			// single attempt and a second call returns false.
			this.Page.Session["BotVerify_ASPNET"] = "";
			return result;
		}

		public void AddFont([In] string FontName, int FontSize)
		{
			// Each call appends "#Name=Size"; starting from an empty or null list,
			// AddFont("Arial", 20) gives "#Arial=20".
			FFontList = FFontList + "#" + FontName + "=" + FontSize.ToString();
		}

		public void ClearFont()
		{
			FFontList = "";
		}

		public void AddStyle(int MyStyle)
		{
			// Appends "#" and the style number, so AddStyle(3) on an empty list gives "#3".
			FStyleList = FStyleList + "#" + MyStyle.ToString();
		}

		public void ClearStyle()
		{
			FStyleList = "";
		}

		public string ShowJavascript([In] string Url)
		{
			// Builds the two client functions that the rendered links call, ending each line with
			// a carriage return like the rest of Render's output.
			string script = "function Botverify_refresh_captcha()\r";
			script += "{\r";
			if (FImageType != (int)TImageType.swf)
			{
				// Replaces everything after bot= with Math.random(), so the src changes and the
				// browser requests a fresh image.
				script += "\tvar image_url = document.getElementById(\"botverify_asp_image\").src;\r";
				script += "\tvar image_array = image_url.split(\"bot=\");\r";
				script += "\tvar ran_number= Math.random();\r";
				script += "     \t  image_url = image_array[0]+\"bot=\"+ran_number;\r";
				script += "    \t  document.getElementById(\"botverify_asp_image\").src = image_url;\r";
			}
			else
			{
				// A Flash movie is reloaded by clearing its container's HTML and writing the same
				// markup back.
				script += "\tvar flash_url = document.getElementById(\"botverify_asp_flash\").innerHTML;\r";
				script += "\t    document.getElementById(\"botverify_asp_flash\").innerHTML = \"\";\r";
				script += "\t    document.getElementById(\"botverify_asp_flash\").innerHTML = flash_url;\r";
			}
			script += "}\r";
			script += "function Botverify_play_sound()\r";
			script += "{\r";
			script += "    if(document.getElementById)\r";
			script += "    {\r";
			// Clearing the div first makes each click insert a new player, which starts once on
			// its own.
			script += "        document.getElementById('Botverify_asp_sound').innerHTML = \"\";\r";
			script += "        document.getElementById('Botverify_asp_sound').innerHTML =  \"<object classid='clsid:22D6F312-B0F6-11D0-94AB-0080C74C7E95' height=0 width=0 style='width:0; height:0;'>";
			// Url is inserted into the player markup as given, for every source parameter and for
			// the embed fallback.
			script += "<param name='AutoStart' value='1'><param name='PlayCount' value='1'><param name='FileName' value='" + Url + "?cmd=createsound'><param name='data' value='" + Url + "?cmd=createsound'>";
			script += "<param name='src' value='" + Url + "?cmd=createsound'><embed src='" + Url + "?cmd=createsound' autoplay='true' hidden='true' type='audio/x-wav' style='display:inline;'></object>\";\r";
			script += "    }\r";
			script += "}\r";
			return script;
		}

		[Bindable(true)]
		[Browsable(true)]
		[Category("BotVerify Properties")]
		[DefaultValue((byte)0)]
		[Description("Numeric value specifying the Verify image style, (0 for random style).")]
		public int Image_Style
		{
			get
			{
				return Get_Style();
			}
			set
			{
				Set_Style(value);
			}
		}

		static BotVerify()
		{
			// Runs the unit's class constructor before any control instance is built.
			RuntimeHelpers.RunClassConstructor(typeof(BotVerifyASPNET.Units.BotVerifyASPNET).TypeHandle);
		}

		/// <summary>
		/// Returns 26, the constructor's default size, when ValLong yields 0 or throws.
		/// </summary>
		private static int ParseFontSize(string St)
		{
			int result;
			int code = 0;
			try
			{
				result = Borland.Delphi.Units.System.ValLong(St, ref code);
				if (result == 0)
				{
					result = 26;
				}
			}
			catch (Exception)
			{
				result = 26;
			}
			return result;
		}

		[CLSCompliant(false)]
		[ComVisible(false)]
		public class BotVerifyMetaclass : Borland.Delphi.ClassRef
		{
			public static BotVerify.BotVerifyMetaclass Instance;

			public BotVerifyMetaclass()
			{
				this.FInstanceTypeHandle = typeof(BotVerify).TypeHandle;
			}

			static BotVerifyMetaclass()
			{
				// Creates the shared Instance, then runs BotVerify's static constructor.
				Instance = new BotVerify.BotVerifyMetaclass();
				RuntimeHelpers.RunClassConstructor(typeof(BotVerify).TypeHandle);
			}

			/// <summary>
			/// Builds a control with the constructor's defaults.
			/// </summary>
			public virtual object CreateInstance()
			{
				return new BotVerify();
			}
		}
	}
}
