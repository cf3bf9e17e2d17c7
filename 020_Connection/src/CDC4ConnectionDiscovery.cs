/// <summary>
/// Callback shape taking a string-to-bool password map by reference, plus success and error
/// callbacks.
/// </summary>
internal delegate void ConnectionStateHandler(ref System.Collections.Generic.Dictionary<string, bool> passwords, System.Action<int, string> success, System.Action<System.Exception> error);
