/*
 * Generic callback signature pairing the value involved with the exception raised.
 */
using System;

internal delegate void ValueErrorHandler<T0>(T0 p0, Exception p1);
