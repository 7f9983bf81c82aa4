// Replacement for the UPersian asset's UPersian.Utils (not in the repository): RtlFix, the one member the scripts call.
using System.Text;

namespace UPersian.Utils
{
	public static class UPersianUtils
	{
		// Forms per letter U+0621..U+064A (0 = none); isolated codes follow consecutively from U+FE80.
		const string N = "122224242444442222444444440000004444444224";
		// Persian letter, its isolated form in Presentation Forms-A.
		const string A = "\u067E\uFB56\u0686\uFB7A\u0698\uFB8A\u06A9\uFB8E\u06AF\uFB92\u06CC\uFBFC";

		static int Form(char c, out int n)
		{
			n = 0;
			if (c >= 0x621 && c <= 0x64A)
			{
				int b = 0xFE80;
				for (int i = 0; i < c - 0x621; i++) b += N[i] - '0';
				n = N[c - 0x621] - '0';
				return b;
			}
			int k = A.IndexOf(c);
			if (k < 0 || k % 2 == 1) return 0;
			n = c == '\u0698' ? 2 : 4;
			return A[k + 1];
		}

		static bool Mark(char c) => c >= 0x64B && c <= 0x652;

		static int Count(string s, int i, int d)
		{
			while (i >= 0 && i < s.Length && Mark(s[i])) i += d;
			if (i < 0 || i >= s.Length) return 0;
			Form(s[i], out int n);
			return n;
		}

		static bool Ltr(char c) => c < 128 && char.IsLetterOrDigit(c) || c >= 0x6F0 && c <= 0x6F9 || c >= 0x660 && c <= 0x669;

		public static string RtlFix(this string str)
		{
			if (str == null) return null;
			var s = new StringBuilder();
			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];
				int f = Form(c, out int n);
				if (n == 0) { s.Append(c); continue; }
				bool p = n > 1 && Count(str, i - 1, -1) == 4;
				bool q = n == 4 && Count(str, i + 1, 1) > 1;
				s.Append((char)(f + (p ? 1 : 0) + (q ? 2 : 0)));
			}
			var o = new StringBuilder();
			var lines = s.ToString().Split('\n');
			for (int l = 0; l < lines.Length; l++)
			{
				string t = lines[l];
				int j = t.Length;
				bool cr = j > 0 && t[j - 1] == '\r';
				if (cr) j--;
				if (l > 0) o.Append('\n');
				while (j > 0)
				{
					int b = j - 1;
					if (Ltr(t[b]))
					{
						while (b > 0 && (Ltr(t[b - 1]) || b > 1 && ",.:".IndexOf(t[b - 1]) >= 0 && Ltr(t[b - 2]))) b--;
						o.Append(t, b, j - b);
					}
					else
					{
						int m = "()[]".IndexOf(t[b]);
						o.Append(m < 0 ? t[b] : ")(]["[m]);
					}
					j = b;
				}
				if (cr) o.Append('\r');
			}
			return o.ToString();
		}
	}
}
