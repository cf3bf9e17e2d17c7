/*
 * Declares the user32 SendMessage call and builds EventHandler delegates that carry a text. Each
 * Create method stores the text in a new state object and returns that object's OnEvent method, so
 * every handler keeps its own text.
 */
using System;
using System.Runtime.InteropServices;

internal static partial class WindowMessaging
{
    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "SendMessage")]
    private static extern int SendMessage(IntPtr windowHandle, int message, int wParam, [MarshalAs(UnmanagedType.LPWStr)] string text);

    internal static EventHandler CreateSendHandler(string text)
    {
        return new SendMessageState { Message = text }.OnEvent;
    }

    internal static EventHandler CreatePostHandler(string text)
    {
        return new PostMessageState { Message = text }.OnEvent;
    }

    private sealed partial class SendMessageState
    {
        public string Message;
    }

    private sealed partial class PostMessageState
    {
        public string Message;
    }
}
