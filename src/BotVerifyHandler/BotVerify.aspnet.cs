/*
 * Serves a CAPTCHA-style challenge over HTTP, with the output chosen by the request's "cmd" value:
 * a JPEG image, a Flash movie, two GIF buttons, or a WAV sound. The image and Flash paths read
 * rendering settings from session keys prefixed "BotVerify_" and pass them to SaveToImage. That
 * call returns a byte count and fills a data string and a code string. The code is stored in the
 * session under "BotVerify_ASPNET", and a later "createsound" request reads it back to build the
 * audio. The page therefore has to request the image or Flash before the sound for the sound to
 * carry that code.
 */
using System;
using Borland.Delphi;
using Borland.Delphi.Units;
namespace BotVerifyHandler
{
	/// <summary>
	/// HTTP handler that implements IRequiresSessionState so ASP.NET gives it read-write session
	/// access, which it needs to store the generated code. All per-request state lives in locals of
	/// ProcessRequest.
	/// </summary>
	[TUnitName("BotVerifyHandler")]
	public class BotVerify : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
	{
		/// <summary>
		/// Each cmd test below is a separate if and re-reads and lower-cases cmd, so matching
		/// ignores case. The five target strings differ, so at most one branch runs per request. A
		/// cmd that matches none of them produces an empty response body.
		/// </summary>
		public void ProcessRequest(System.Web.HttpContext context)
		{
			// These defaults (0, false, null) are what SaveToImage receives for any setting whose
			// session key is missing, empty or unreadable.
			int imageType = default, fontSize = default, keyLength = default, keyStyle = default;
			string text;
			int size, fileNumber;
			byte[] bytes;
			string data = default, code = default, fontName = default, fontStyle = default, registerName = default, registerKey = default;
			int style = default, borderWidth = default, imageWidth = default, imageHeight = default;
			bool showBorder = default;
			// JPEG
			if (Borland.Delphi.Units.System.WStrCmp(context.Request["cmd"].ToLower(), "createimage") == 0)
			{
				// SaveToImage gets an empty text argument on this path, and the Flash path does
				// the same.
				text = "";
				// Each setting is read inside its own try block, so a failure on one key leaves
				// only that value at its default and does not stop the others.
				try
				{
					fontName = ToText(context.Session["BotVerify_FontName"]);
				}
				catch (System.Exception ex)
				{
					// Exceptions thrown as non-Exception objects arrive wrapped in
					// RuntimeWrappedException, so this stores the inner object as the Delphi
					// runtime's current exception while the handler runs.
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					// Clears the runtime's current exception at once, so the error is swallowed
					// and the setting keeps its default value.
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					fontStyle = ToText(context.Session["BotVerify_FontStyle"]);
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					registerName = ToText(context.Session["BotVerify_RegisterName"]);
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					registerKey = ToText(context.Session["BotVerify_RegisterKey"]);
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					// A missing session key returns null, and calling ToString on it throws. The
					// catch below then leaves imageType at 0. An empty string skips the
					// conversion, which also leaves 0. The numeric settings that follow use this
					// same pattern.
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_ImageType"].ToString(), "") != 0)
					{
						// The 0 passed here is only used when conversion fails, for example "12"
						// gives 12 but "abc" gives 0.
						imageType = ToInteger(context.Session["BotVerify_ImageType"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_FontSize"].ToString(), "") != 0)
					{
						fontSize = ToInteger(context.Session["BotVerify_FontSize"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_KeyLength"].ToString(), "") != 0)
					{
						keyLength = ToInteger(context.Session["BotVerify_KeyLength"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_KeyStyle"].ToString(), "") != 0)
					{
						keyStyle = ToInteger(context.Session["BotVerify_KeyStyle"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_Style"].ToString(), "") != 0)
					{
						style = ToInteger(context.Session["BotVerify_Style"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_BorderWidth"].ToString(), "") != 0)
					{
						borderWidth = ToInteger(context.Session["BotVerify_BorderWidth"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_ShowBorder"].ToString(), "") != 0)
					{
						// A non-empty value that Convert cannot parse, such as "yes", makes
						// ToBoolean return true. A missing or empty key leaves showBorder false.
						showBorder = ToBoolean(context.Session["BotVerify_ShowBorder"]);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_ImageWidth"].ToString(), "") != 0)
					{
						imageWidth = ToInteger(context.Session["BotVerify_ImageWidth"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_ImageHeight"].ToString(), "") != 0)
					{
						imageHeight = ToInteger(context.Session["BotVerify_ImageHeight"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				// Returns the byte count and fills data and code through ref. The same size value
				// then sets Content-Length and is passed to ArrOfByte.
				size = BotVerifyHandler.Units.BotVerifyHandler.SaveToImage(fontName, fontStyle, registerName, registerKey, imageType, fontSize, keyLength, keyStyle, style, borderWidth, imageWidth, imageHeight, showBorder, text, ref data, ref code);
				// Storing the code here is what lets a later createsound request in the same
				// session produce matching audio. Each new image request replaces the previous
				// code.
				context.Session["BotVerify_ASPNET"] = code;
				context.Response.ContentType = "image/jpeg";
				context.Response.AddHeader("Content-Length", size.ToString());
				context.Response.AddHeader("Expires", "Thu, 25 Sep 2002 16:00:00 GMT");
				context.Response.AddHeader("Pragma", "no-cache");
				context.Response.AddHeader("Cache-Control", "no-cache");
				// Converts the data string into the byte array written as the body, using the same
				// size value sent in Content-Length.
				bytes = BotVerifyHandler.Units.BotVerifyHandler.ArrOfByte(data, size);
				context.Response.BinaryWrite(bytes);
			}
			// Flash
			if (Borland.Delphi.Units.System.WStrCmp(context.Request["cmd"].ToLower(), "createflash") == 0)
			{
				// Repeats the image branch's session reads and SaveToImage call step for step.
				// Only the content type sent below differs, so changes to one branch need the same
				// change in the other.
				text = "";
				try
				{
					fontName = ToText(context.Session["BotVerify_FontName"]);
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					fontStyle = ToText(context.Session["BotVerify_FontStyle"]);
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					registerName = ToText(context.Session["BotVerify_RegisterName"]);
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					registerKey = ToText(context.Session["BotVerify_RegisterKey"]);
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					// Same empty-or-missing rule as the image branch: a key that is absent, empty
					// or unparsable leaves imageType at 0.
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_ImageType"].ToString(), "") != 0)
					{
						imageType = ToInteger(context.Session["BotVerify_ImageType"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_FontSize"].ToString(), "") != 0)
					{
						fontSize = ToInteger(context.Session["BotVerify_FontSize"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_KeyLength"].ToString(), "") != 0)
					{
						keyLength = ToInteger(context.Session["BotVerify_KeyLength"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_KeyStyle"].ToString(), "") != 0)
					{
						keyStyle = ToInteger(context.Session["BotVerify_KeyStyle"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_Style"].ToString(), "") != 0)
					{
						style = ToInteger(context.Session["BotVerify_Style"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_BorderWidth"].ToString(), "") != 0)
					{
						borderWidth = ToInteger(context.Session["BotVerify_BorderWidth"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_ShowBorder"].ToString(), "") != 0)
					{
						showBorder = ToBoolean(context.Session["BotVerify_ShowBorder"]);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_ImageWidth"].ToString(), "") != 0)
					{
						imageWidth = ToInteger(context.Session["BotVerify_ImageWidth"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				try
				{
					if (Borland.Delphi.Units.System.WStrCmp(context.Session["BotVerify_ImageHeight"].ToString(), "") != 0)
					{
						imageHeight = ToInteger(context.Session["BotVerify_ImageHeight"], 0);
					}
				}
				catch (System.Exception ex)
				{
					Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
					Borland.Delphi.Units.System.ExceptObject = null;
				}
				// Receives exactly the same arguments as the JPEG call, and the resulting code
				// replaces whatever a previous request stored in the session.
				size = BotVerifyHandler.Units.BotVerifyHandler.SaveToImage(fontName, fontStyle, registerName, registerKey, imageType, fontSize, keyLength, keyStyle, style, borderWidth, imageWidth, imageHeight, showBorder, text, ref data, ref code);
				context.Session["BotVerify_ASPNET"] = code;
				// Apart from this content type, the headers and body writing match the JPEG
				// branch.
				context.Response.ContentType = "application/x-shockwave-flash";
				context.Response.AddHeader("Content-Length", size.ToString());
				context.Response.AddHeader("Expires", "Thu, 25 Sep 2002 16:00:00 GMT");
				context.Response.AddHeader("Pragma", "no-cache");
				context.Response.AddHeader("Cache-Control", "no-cache");
				bytes = BotVerifyHandler.Units.BotVerifyHandler.ArrOfByte(data, size);
				context.Response.BinaryWrite(bytes);
			}
			// Image Buttons
			if (Borland.Delphi.Units.System.WStrCmp(context.Request["cmd"].ToLower(), "createrefresh_button") == 0)
			{
				// The refresh and sound button responses read no session settings and send no
				// cache-control headers.
				context.Response.ContentType = "image/gif";
				// Selector 0 is used for createrefresh_button and 1 for createsound_button. Only
				// size and data come back, and no code is stored.
				size = BotVerifyHandler.Units.BotVerifyHandler.SaveToBT(0, ref data);
				context.Response.AddHeader("Content-Length", size.ToString());
				bytes = BotVerifyHandler.Units.BotVerifyHandler.ArrOfByte(data, size);
				context.Response.BinaryWrite(bytes);
			}
			if (Borland.Delphi.Units.System.WStrCmp(context.Request["cmd"].ToLower(), "createsound_button") == 0)
			{
				context.Response.ContentType = "image/gif";
				size = BotVerifyHandler.Units.BotVerifyHandler.SaveToBT(1, ref data);
				context.Response.AddHeader("Content-Length", size.ToString());
				bytes = BotVerifyHandler.Units.BotVerifyHandler.ArrOfByte(data, size);
				context.Response.BinaryWrite(bytes);
			}
			// Sound
			if (Borland.Delphi.Units.System.WStrCmp(context.Request["cmd"].ToLower(), "createsound") == 0)
			{
				// Without an image or Flash request earlier in the same session no code is stored,
				// and the sound is empty.
				code = ToText(context.Session["BotVerify_ASPNET"]);
				// Builds the audio from whatever code the last image or Flash request left in the
				// session.
				size = BotVerifyHandler.Units.BotVerifyHandler.SaveToWav(code, ref data);
				context.Response.ContentType = "audio/x-wav";
				context.Response.AddHeader("Content-Length", size.ToString());
				context.Response.AddHeader("Expires", "Thu, 25 Sep 2002 16:00:00 GMT");
				// Random(800000) yields 0 to 799999, so fileNumber falls in 100000 to 899999. That
				// is always six digits, giving names such as BotVerify_123456.wav.
				fileNumber = Borland.Delphi.Units.System.Random(800000) + 100000;
				// The attachment disposition tells the browser to save the WAV under the generated
				// name rather than render it inline.
				context.Response.AddHeader("content-disposition", "attachment; filename=BotVerify_" + fileNumber.ToString() + ".wav");
				context.Response.AddHeader("content-transfer-encoding", "binary");
				bytes = BotVerifyHandler.Units.BotVerifyHandler.ArrOfByte(data, size);
				context.Response.BinaryWrite(bytes);
			}
		}

		/// <summary>
		/// Returning true lets ASP.NET reuse one instance across requests. This holds up because
		/// ProcessRequest keeps no instance fields.
		/// </summary>
		public bool IsReusable
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// This method and the members below forward to TObjectHelper with this instance or a
		/// BotVerifyClassRef, giving the class the Delphi TObject-style method set.
		/// </summary>
		public void Free()
		{
			TObjectHelper.Free(this);
		}

		/// <summary>
		/// The attribute marks the return value as the Delphi ClassRef alias type.
		/// </summary>
		[return:TAliasType(typeof(ClassRef))]
		public ClassRef ClassType()
		{
			return TObjectHelper.ClassType(this);
		}

		/// <summary>
		/// The attribute value 0x4 marks this as a class-level method. The static methods that
		/// follow take the class reference as Self in place of an instance.
		/// </summary>
		[TMethodAttribute(0x4)]		// STATIC
		public static string ClassName(BotVerify.BotVerifyClassRef Self)
		{
			return TObjectHelper.ClassName(Self);
		}

		[TMethodAttribute(0x4)]		// STATIC
		public static bool ClassNameIs(BotVerify.BotVerifyClassRef Self, [System.Runtime.InteropServices.In]string Name)
		{
			return TObjectHelper.ClassNameIs(Self, Name);
		}

		[TMethodAttribute(0x4)]		// STATIC
		[return:TAliasType(typeof(ClassRef))]
		public static ClassRef ClassParent(BotVerify.BotVerifyClassRef Self)
		{
			return TObjectHelper.ClassParent(Self);
		}

		[TMethodAttribute(0x4)]		// STATIC
		public static System.Type ClassInfo(BotVerify.BotVerifyClassRef Self)
		{
			return TObjectHelper.ClassInfo(Self);
		}

		[TMethodAttribute(0x4)]		// STATIC
		public static bool InheritsFrom(BotVerify.BotVerifyClassRef Self, ClassRef AClass)
		{
			return TObjectHelper.InheritsFrom(Self, AClass);
		}

		[TMethodAttribute(0x4)]		// STATIC
		public static System.Reflection.MemberInfo MethodAddress(BotVerify.BotVerifyClassRef Self, [System.Runtime.InteropServices.In]string AName)
		{
			return TObjectHelper.MethodAddress(Self, AName);
		}

		[TMethodAttribute(0x4)]		// STATIC
		public static string MethodName(BotVerify.BotVerifyClassRef Self, System.Reflection.MemberInfo ACode)
		{
			return TObjectHelper.MethodName(Self, ACode);
		}

		/// <summary>
		/// Looks a field up by name through TObjectHelper, and the result is returned as an object.
		/// </summary>
		public object FieldAddress([System.Runtime.InteropServices.In]string AName)
		{
			return TObjectHelper.FieldAddress(this, AName);
		}

		public void Dispatch(ref object Message)
		{
			TObjectHelper.Dispatch(this, ref Message);
		}

		/// <summary>
		/// Runs the static constructor of Units.BotVerifyHandler before BotVerify is first used.
		/// Its static state is then ready before SaveToImage, SaveToBT, SaveToWav or ArrOfByte are
		/// called.
		/// </summary>
		static BotVerify()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(BotVerifyHandler.Units.BotVerifyHandler).TypeHandle);
		}

		/// <summary>
		/// No setup is needed, because every request works only on locals.
		/// </summary>
		public BotVerify()
		{
		}

		#region Local Methods
		/// <summary>
		/// Convert.ToInt32 turns null into 0 and a numeric string into its value, for example "300"
		/// gives 300. Input it cannot parse, such as "wide", throws and yields defaultValue. Every
		/// caller passes 0 here.
		/// </summary>
		private static int ToInteger(object value, [System.Runtime.InteropServices.DefaultParameterValue(0)]int defaultValue)
		{
			int result;
			try
			{
				// Overflow, for example "99999999999", also throws and falls back to defaultValue.
				result = System.Convert.ToInt32(value);
			}
			catch (System.Exception ex)
			{
				Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
				// The fallback is assigned between setting and clearing ExceptObject, so the
				// runtime's current exception is never left set.
				result = defaultValue;
				Borland.Delphi.Units.System.ExceptObject = null;
			}
			return result;
		}

		/// <summary>
		/// Convert.ToBoolean accepts "True" or "false" in any case and turns null into false. Other
		/// text throws and falls to the catch.
		/// </summary>
		private static bool ToBoolean(object value)
		{
			bool result;
			try
			{
				result = System.Convert.ToBoolean(value);
			}
			catch (System.Exception ex)
			{
				Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
				// The fallback is true, so any unparsable non-empty ShowBorder value turns the
				// border on.
				result = true;
				Borland.Delphi.Units.System.ExceptObject = null;
			}
			return result;
		}

		/// <summary>
		/// Converts a session value to a string. Convert.ToString returns an empty string for null,
		/// so a missing key gives "" and not null.
		/// </summary>
		private static string ToText(object value)
		{
			string result;
			try
			{
				// Non-string values are converted with their own ToString, so a stored number 5
				// becomes "5".
				result = System.Convert.ToString(value);
			}
			catch (System.Exception ex)
			{
				Borland.Delphi.Units.System.ExceptObject = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException) ex).WrappedException : ex;
				// The fallback matches the null case: callers receive "" whenever conversion
				// fails.
				result = "";
				Borland.Delphi.Units.System.ExceptObject = null;
			}
			return result;
		}

		#endregion Local Methods
		#region Nested Types
		/// <summary>
		/// Class-reference type that stands for BotVerify itself in the static Delphi-style methods
		/// above.
		/// </summary>
		[System.CLSCompliantAttribute(false)]
		[System.Runtime.InteropServices.ComVisibleAttribute(false)]
		public class BotVerifyClassRef : ClassRef
		{	// Fake Type to export static members for BotVerify
			/// <summary>
			/// Shared instance created once when the nested class is first initialized.
			/// </summary>
			public static BotVerifyClassRef Prototype = new BotVerifyClassRef();
			public BotVerifyClassRef() : base()
			{
				// Records BotVerify's type handle so that ClassRef-based helpers resolve to the
				// handler type.
				FInstanceTypeHandle = typeof(BotVerify).TypeHandle;
			}

			static BotVerifyClassRef()
			{
				// Forces BotVerify's static constructor to run first, which in turn initializes
				// Units.BotVerifyHandler. Using the class reference therefore triggers the same
				// setup as using the handler.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(BotVerify).TypeHandle);
			}

			/// <summary>
			/// Creates a new handler through its parameterless constructor, which is the Delphi
			/// Create constructor this reference maps to.
			/// </summary>
			public virtual object CreateInstance()
			{	// Constructor BotVerify.Create
				return new BotVerify();
			}
		}
		#endregion Nested Types
	}
}
