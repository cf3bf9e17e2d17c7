/*
 * Turns a login and password into salted SHA-256 credentials and offers them through a modal
 * property editor. RemoteCredentialsEditor shows a RemoteCredentialsForm and passes the entered
 * login and password to its RemoteCredentialsFactory. The factory hashes a fresh random salt
 * followed by the password. Disposal runs from editor to factory to random generator.
 * DigitPackedWriter stands apart and packs two six-digit numbers into an eight-byte buffer, two
 * decimal digits per byte.
 */
using ZENBEZA.Utilities;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;

internal sealed class RemoteCredentialsFactory : IDisposable, IRemoteCredentialsFactory
{
    private readonly RandomNumberGenerator random;

    public RemoteCredentialsFactory()
    {
        random = RandomNumberGenerator.Create();
    }

    /// <summary>
    /// The hash covers salt then password bytes, so a five-character password gives a 21-byte
    /// hashed buffer.
    /// </summary>
    RemoteCredentials ZENBEZA.Utilities.IRemoteCredentialsFactory.Compute(string login, string password)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(password);
        byte[] salt = new byte[16];
        random.GetBytes(salt);
        for (int i = 0; i < salt.Length; i++)
        {
            // Masking to 0–127 and then lifting values below 32 keeps every salt byte in 32–127.
            // For example, 0x85 masks to 0x05 and becomes 0x25.
            salt[i] &= 127;
            if (salt[i] < 32)
            {
                salt[i] += 32;
            }
        }
        byte[] salted = new byte[salt.Length + bytes.Length];
        Buffer.BlockCopy(salt, 0, salted, 0, salt.Length);
        Buffer.BlockCopy(bytes, 0, salted, salt.Length, bytes.Length);
        byte[] hash;
        using (SHA256 sha = SHA256.Create())
        {
            hash = sha.ComputeHash(salted, 0, salted.Length);
        }
        return new RemoteCredentials
        {
            Login = login,
            Salt = salt,
            Hash = hash
        };
    }

    void IDisposable.Dispose()
    {
        random.Dispose();
    }
}

internal sealed class RemoteCredentialsEditor : UITypeEditor, IDisposable
{
    private readonly IRemoteCredentialsFactory credentialsFactory = new RemoteCredentialsFactory();

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Without the Windows Forms editor service there is no UI to show, so the value comes back
        // unchanged.
        if ((IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)) == null)
        {
            return value;
        }
        RemoteCredentials remoteCredentials = value as RemoteCredentials;
        IRemoteCredentialsForm remoteCredentialsForm = new RemoteCredentialsForm();
        try
        {
            // Only the login is prefilled, because the credentials keep only a hash of the
            // password.
            remoteCredentialsForm.Login = remoteCredentials?.Login ?? string.Empty;
            if (remoteCredentialsForm.Edit())
            {
                // Both fields filled yields new credentials, and both empty (after Clear) yields
                // null. One field filled keeps the old value, as does Cancel.
                if (!string.IsNullOrEmpty(remoteCredentialsForm.Login) && !string.IsNullOrEmpty(remoteCredentialsForm.Password))
                {
                    return credentialsFactory.Compute(remoteCredentialsForm.Login, remoteCredentialsForm.Password);
                }
                if (string.IsNullOrEmpty(remoteCredentialsForm.Login) && string.IsNullOrEmpty(remoteCredentialsForm.Password))
                {
                    return null;
                }
                return value;
            }
            return value;
        }
        finally
        {
            // The form is disposed on every path, including when Compute throws.
            remoteCredentialsForm.Dispose();
        }
    }

    void IDisposable.Dispose()
    {
        ((IDisposable)credentialsFactory).Dispose();
    }
}

internal sealed class DigitPackedWriter : ICardValidator
{
    private readonly int header;

    internal DigitPackedWriter(int header) => this.header = header;

    bool ICardValidator.Validate(int code1, int code2, byte[] buffer)
    {
        // Each code must fit in six decimal digits, and the buffer must hold at least eight bytes
        // or the writes throw.
        if (code2 < 0 || code2 > 999999 || code1 < 0 || code1 > 999999)
        {
            return false;
        }
        buffer[0] = 0;
        // The header is truncated to its low byte. Bytes 2–7 hold code1 then code2, with the
        // higher digit in the high nibble, so 123456 becomes 0x12, 0x34, 0x56.
        buffer[1] = (byte)header;
        buffer[2] = (byte)((GetDigit(code1, 5) << 4) + GetDigit(code1, 4));
        buffer[3] = (byte)((GetDigit(code1, 3) << 4) + GetDigit(code1, 2));
        buffer[4] = (byte)((GetDigit(code1, 1) << 4) + GetDigit(code1, 0));
        buffer[5] = (byte)((GetDigit(code2, 5) << 4) + GetDigit(code2, 4));
        buffer[6] = (byte)((GetDigit(code2, 3) << 4) + GetDigit(code2, 2));
        buffer[7] = (byte)((GetDigit(code2, 1) << 4) + GetDigit(code2, 0));
        return true;
    }

    /// <summary>
    /// Возвращает указанный десятичный разряд указанного числа.
    /// </summary>
    /// <param name="number">Число.</param>
    /// <param name="position">Разряд.</param>
    /// <returns>Десятичный разряд.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int GetDigit(int number, int position)
    {
        switch (position)
        {
            case 0:
                return number % 10;
            case 1:
                return number / 10 % 10;
            case 2:
                return number / 100 % 10;
            case 3:
                return number / 1000 % 10;
            case 4:
                return number / 10000 % 10;
            case 5:
                return number / 100000 % 10;
            default:
                return 0;
        }
    }
}
