using System;

/// <summary>
/// Reports the end of an operation; error is null on success.
/// </summary>
internal delegate void CompletionCallback(Exception error);

/// <summary>
/// Reports the result of an operation, or the error that ended it.
/// </summary>
internal delegate void ResultCallback<T>(T result, Exception error);

/// <summary>
/// Sends a request; the sender calls sent(sentState) once the data has gone out.
/// </summary>
internal delegate void SendHandler(object state, Action<object> sent, object sentState);

/// <summary>
/// Ends a request with the response, or with null and the error (null error on a timeout).
/// </summary>
internal delegate void ResponseHandler(object state, byte[] response, Exception error);
