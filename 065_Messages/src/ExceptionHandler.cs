/*
 * Callback signature receiving a single exception.
 */
using System;

internal delegate void ExceptionHandler(Exception e);
