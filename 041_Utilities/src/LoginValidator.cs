/*
 * Accepts a login only when it is non-blank, has no leading or trailing whitespace, lacks one
 * resolved substring and matches the resolved pattern.
 */
using System;
using System.Text.RegularExpressions;

internal sealed class LoginValidator
{
    private readonly Regex loginPattern = new Regex(StringDecoder.Resolve(773702779));

    internal bool IsValidLogin(string login)
    {
        return !string.IsNullOrWhiteSpace(login) && StringComparer.Ordinal.Equals(login, login.Trim()) && !login.Contains(StringDecoder.Resolve(773702806)) && loginPattern.IsMatch(login);
    }
}
