/*
 * Splits a command line into arguments. A double-quoted run becomes one argument without its
 * quotes, and any other run of non-whitespace is one argument, so a "b c" d gives a, b c and d.
 * With no string given, it reads the process command line and drops the first token.
 */
namespace Brivizo;

public static class CommandLineArguments
{
    public static List<string> Parse(string? arguments = null) =>
        Parse(false, arguments);

    public static List<string> Parse(bool allowEscapedDoubleQuotes, string? arguments = null)
    {
        var containsProgramName = false;

        if (arguments == null)
        {
            arguments = Environment.CommandLine;
            containsProgramName = true;
        }

        List<string> matches = [];
        var regex = new Brivizo.Text.Regex(allowEscapedDoubleQuotes ?
            @"""((\\""|[^""])*)""+|[^\s]+" : @"""([^""]*)""+|[^\s]+", Brivizo.Text.RegexFlags.Global);
        foreach (var match in regex.Match(arguments))
        {
            if (!match.Value.IsNullOrEmpty(trimWhiteSpace: true))
            {
                string value;
                // An empty pair of quotes leaves group 1 empty and falls through to the whole
                // match, so the token is the two quote characters themselves.
                if (!match.Groups[1].IsNullOrEmpty(trimWhiteSpace: false))
                {
                    // In escaping mode, a backslash-quote inside quotes becomes a plain quote.
                    if (allowEscapedDoubleQuotes)
                        value = match.Groups[1].Replace("\\\"", "\"");
                    else
                        value = match.Groups[1];
                }
                else
                {
                    value = match.Value.Trim();
                }
                matches.Add(value);
            }
        }
        if (containsProgramName)
            matches.RemoveAt(0);

        return matches;
    }
}
