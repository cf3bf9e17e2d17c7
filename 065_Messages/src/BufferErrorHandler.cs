/*
 * Callback signature carrying a status object, the affected bytes and an exception.
 */
using System;

internal delegate void BufferErrorHandler(object status, byte[] bytes, Exception e);
