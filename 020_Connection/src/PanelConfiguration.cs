using Ace;
using SYTELOR.Config;
using SYTELOR.Panel.Connection.Log.Message;
using SYTELOR.Runtime;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Configuration;
using SYTELOR.Utilities.Defines;
using ZalvaRel;

/// <summary>
/// Callback for a single received message.
/// </summary>
internal delegate void MessageHandler(IMessage message);
