using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using ConfigurationConfig.Api;
using ConfigurationConfig.Models;
using UdPluginApi.Data;

/// <summary>
/// Hashes operator passwords with a random salt (PBKDF2) and checks passwords against stored
/// hashes. The stored form is "salt:hash", both in base 64.
/// </summary>
internal static class PasswordHash
{
    private const int SaltSize = 16;
    private const int HashSize = 32;
    private const int Iterations = 10000;

    internal static string Hash(string password)
    {
        byte[] salt = new byte[SaltSize];
        using (var random = RandomNumberGenerator.Create())
        {
            random.GetBytes(salt);
        }
        return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Derive(password, salt));
    }

    internal static bool ValidatePassword(string password, string storedHash)
    {
        if (password == null || string.IsNullOrEmpty(storedHash))
        {
            return false;
        }
        string[] parts = storedHash.Split(':');
        if (parts.Length != 2)
        {
            return false;
        }
        return ValidateHash(Convert.ToBase64String(Derive(password, Convert.FromBase64String(parts[0]))), parts[1]);
    }

    /// <summary>
    /// Compares a hash given by the caller (e.g. on the command line) with the stored one; the
    /// stored form may carry its salt.
    /// </summary>
    internal static bool ValidateHash(string hash, string storedHash)
    {
        if (hash == null || storedHash == null)
        {
            return false;
        }
        string stored = storedHash.Contains(':') ? storedHash.Substring(storedHash.IndexOf(':') + 1) : storedHash;
        string given = hash.Contains(':') ? hash.Substring(hash.IndexOf(':') + 1) : hash;
        int difference = stored.Length ^ given.Length;
        for (int index = 0; index < Math.Min(stored.Length, given.Length); index++)
        {
            difference |= stored[index] ^ given[index];
        }
        return difference == 0;
    }

    internal static bool IsValidPassword(string password)
    {
        return AuthorizationParameters.IsPasswordValid(password);
    }

    internal static bool IsSafePassword(string password)
    {
        return AuthorizationParameters.IsPasswordValid(password);
    }

    private static byte[] Derive(string password, byte[] salt)
    {
        using (var derive = new Rfc2898DeriveBytes(password, salt, Iterations))
        {
            return derive.GetBytes(HashSize);
        }
    }
}

/// <summary>
/// The permissions a group grants, read from the stored group permissions.
/// </summary>
internal sealed class PermissionSet : List<UdPermissionType>
{
    internal static readonly PermissionSet NoAccess = new PermissionSet();

    private PermissionSet()
    {
    }

    internal PermissionSet(IEnumerable<GroupPermission> permissions, Group group)
        : base(permissions.Where(permission => permission.GroupId == group.GroupId && permission.Value == 1).Select(permission => permission.PermissionType))
    {
    }
}

/// <summary>
/// Tests for non-empty collections.
/// </summary>
internal static class CollectionChecks
{
    internal static bool HasItems<T>(IEnumerable<T> items)
    {
        return items != null && items.Any();
    }
}

/// <summary>
/// Texts of the failure log entries.
/// </summary>
internal static class Messages
{
    internal const string ExceptionFormatString = "Failed to store {0}: {1}";
}

/// <summary>
/// Application settings the configuration reads.
/// </summary>
internal static class ConfigContent
{
    internal const string MinTimeSpanConfigKey = "ActivityLogMinTimeSpan";
}

namespace ConfigurationConfig.Api
{
    /// <summary>
    /// Limits of operator names, passwords and groups, and the timing of the authorization checks.
    /// </summary>
    public static class AuthorizationParameters
    {
        public const int UsernameMinLength = 1;
        public const int UsernameMaxLength = 50;
        public const int PasswordMinLength = 1;
        public const int PasswordMaxLength = 50;
        public const int GroupMinLength = 1;
        public const int GroupMaxLength = 50;
        public const int OperatorsLimit = 1000;

        /// <summary>
        /// Seconds between two checks of the logged in operator.
        /// </summary>
        public const int AuthorizationTimerInterval = 60;

        /// <summary>
        /// Minutes before the expiry of an account from which the operator is warned.
        /// </summary>
        public const int MinutesPreExpireAlarm = 24 * 60;

        public static bool IsPasswordValid(string password)
        {
            return password != null && password.Length >= PasswordMinLength && password.Length <= PasswordMaxLength;
        }
    }
}
