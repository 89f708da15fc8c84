using System.Text.RegularExpressions;

/// <summary>
/// Checks that text looks like one e-mail address: name@domain.tld, no spaces.
/// </summary>
public static class TestEmail
{
	private static readonly Regex s_emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]{2,}$");

	public static bool IsEmail(string text)
	{
		return !string.IsNullOrEmpty(text) && s_emailPattern.IsMatch(text);
	}
}
