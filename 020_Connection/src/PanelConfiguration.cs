/*
 * Declares a callback delegate that is handed a single message to process.
 */
using Ace;
using SYTELOR.Config;
using SYTELOR.Panel.Connection.Log.Message;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Configuration;
using ZalvaRel;

internal delegate void MessageHandler(IMessage message);
