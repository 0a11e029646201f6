namespace Borland.Delphi.Units
{
	/// <summary>
	/// The Borland.Delphi.System unit's routines and state. Inside this class System names the
	/// class itself, so the framework is reached through global::System.
	/// </summary>
	public sealed class System
	{
		/// <summary>
		/// The exception object of the handler now running; catch blocks set it and clear it.
		/// </summary>
		public static object ExceptObject;

		private static global::System.Random FRandom;

		static System()
		{
			FRandom = new global::System.Random();
		}

		public static global::System.Text.Encoding AnsiEncoding
		{
			get
			{
				return global::System.Text.Encoding.Default;
			}
		}

		/// <summary>
		/// Ordinal string comparison with null read as "": 0 when equal.
		/// </summary>
		public static int WStrCmp(string S1, string S2)
		{
			return string.CompareOrdinal(S1 ?? "", S2 ?? "");
		}

		/// <summary>
		/// Val for integers: leading blanks, an optional sign, decimal digits. Code is 0 when the
		/// whole string was read, else the 1-based position of the first character that was not;
		/// the result is the number read up to there.
		/// </summary>
		public static int ValLong(string S, ref int Code)
		{
			string s = S ?? "";
			int i = 0;
			while (i < s.Length && s[i] == ' ')
			{
				i++;
			}
			bool negative = i < s.Length && s[i] == '-';
			if (negative || (i < s.Length && s[i] == '+'))
			{
				i++;
			}
			int first = i;
			long value = 0;
			while (i < s.Length && s[i] >= '0' && s[i] <= '9' && value * 10 + (s[i] - '0') <= int.MaxValue)
			{
				value = value * 10 + (s[i] - '0');
				i++;
			}
			Code = i == s.Length && i > first ? 0 : i + 1;
			return negative ? (int)-value : (int)value;
		}

		/// <summary>
		/// A random number from 0 to ARange - 1.
		/// </summary>
		public static int Random(int ARange)
		{
			lock (FRandom)
			{
				return FRandom.Next(ARange);
			}
		}
	}
}
