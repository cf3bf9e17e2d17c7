/*
 * Base class for panel commands; subclasses supply the request message id, the success message id,
 * the result-code property, a display name and a map from result keys to Boolean response
 * properties. Execute stores the connection and builds the request through the two
 * CreateRequestMessage overloads. It then raises the sending callbacks, passes the returned
 * message to ProcessResponse and lets the response callbacks edit the resulting dictionary. Status
 * codes go out through the status delegate. mResults records each code per seqID, so a repeated
 * code stays silent until ClearRecorded. The callback fields change only through compare-and-swap
 * loops.
 */
using SYTELOR.Config;
using SYTELOR.Panel.Connection;
using SYTELOR.Utilities;
using System;
using System.Collections.Generic;

internal abstract class PanelCommandBase
{
    /// <summary>
    /// Multicast delegate that Execute invokes with the request message.
    /// </summary>
    private MessageHandler mSendingCallback;
    private ConnectionStateHandler mResponseCallback;
    /// <summary>
    /// Overwritten by ProcessResponse from the result-code property of a success reply;
    /// GetRetryCount returns it.
    /// </summary>
    private Int32 mSequenceID;
    private Int32 mTimeout;
    private IPanelConnection mPanelConnection;

    internal abstract String GetDisplayName { get; }
    internal abstract String GetCommandIdProperty { get; }
    internal abstract String GetResultCodeProperty { get; }
    internal abstract String MsgID { get; }
    internal abstract Dictionary<String, String> PropertyMap { get; }

    /// <summary>
    /// Per seqID, a comma-joined list of the status codes already reported, for example "3, 7".
    /// </summary>
    private readonly Dictionary<Int32, String> mResults = new Dictionary<Int32, String>();

    protected PanelCommandBase()
    {
    }

    internal void AddSendingCallback(MessageHandler handler)
    {
        //  thread-safe add event handler
        MessageHandler prevHandler = mSendingCallback;
        MessageHandler comparand;

        // Combines the handler with a snapshot of the field and stores the result only if the
        // field still holds that snapshot; otherwise it retries with the value another thread
        // stored, so concurrent adds are not lost.
        do
        {
            comparand = prevHandler;
            MessageHandler newHandler = (MessageHandler)Delegate.Combine(comparand, handler);
            prevHandler = System.Threading.Interlocked.CompareExchange(ref mSendingCallback, newHandler, comparand);
        } while (prevHandler != comparand);
    }

    internal void RemoveSendingCallback(MessageHandler handler)
    {
        //  thread-safe remove event handler
        MessageHandler prevHandler = mSendingCallback;
        MessageHandler comparand;

        // Same retry loop as the add; Delegate.Remove leaves the list unchanged if the handler is
        // absent and yields null when the last handler is removed.
        do
        {
            comparand = prevHandler;
            MessageHandler newHandler = (MessageHandler)Delegate.Remove(comparand, handler);
            prevHandler = System.Threading.Interlocked.CompareExchange(ref mSendingCallback, newHandler, comparand);
        } while (prevHandler != comparand);
    }

    internal void AddResponseCallback(ConnectionStateHandler handler)
    {
        //  thread-safe add event handler
        ConnectionStateHandler prevHandler = mResponseCallback;
        ConnectionStateHandler comparand;

        do
        {
            comparand = prevHandler;
            ConnectionStateHandler newHandler = (ConnectionStateHandler)Delegate.Combine(comparand, handler);
            prevHandler = System.Threading.Interlocked.CompareExchange(ref mResponseCallback, newHandler, comparand);
        } while (prevHandler != comparand);
    }

    internal void RemoveResponseCallback(ConnectionStateHandler handler)
    {
        //  thread-safe remove event handler
        ConnectionStateHandler prevHandler = mResponseCallback;
        ConnectionStateHandler comparand;

        do
        {
            comparand = prevHandler;
            ConnectionStateHandler newHandler = (ConnectionStateHandler)Delegate.Remove(comparand, handler);
            prevHandler = System.Threading.Interlocked.CompareExchange(ref mResponseCallback, newHandler, comparand);
        } while (prevHandler != comparand);
    }

    internal Int32 GetRetryCount()
    {
        return mSequenceID;
    }

    private void SetSequenceID(Int32 seqID)
    {
        mSequenceID = seqID;
    }

    internal Int32 GetTimeoutSeconds()
    {
        return mTimeout;
    }

    private void SetTimeout(Int32 timeout)
    {
        mTimeout = timeout;
    }

    internal IPanelConnection GetPanelConnection()
    {
        return mPanelConnection;
    }

    private void SetPanelConnection(IPanelConnection panelCnxn)
    {
        mPanelConnection = panelCnxn;
    }

    /// <summary>
    /// Subclasses override this to name the request field that receives the bitmask or the seqID;
    /// null means no such field.
    /// </summary>
    internal virtual String GetValueProperty()
    {
        return null;
    }

    /// <summary>
    /// Creates the request message.
    /// </summary>
    internal virtual Ace.IMessage CreateRequestMessage(IPanelConnection connection, int bitMask, int seqID)
    {
        //  create the message
        Ace.IMessage msgReq = ((CDC4Connection)connection).CreateMessage(MsgID);

        // A zero mask leaves the created message untouched.
        if (bitMask != 0)
        {
            bool hasMask = false;

            // Checks whether this message layout has a spare_alignment_1 property, which decides
            // where the mask is written.
            foreach (Ace.IPropertyInfo info in msgReq.Info.Properties)
            {
                if (info.Id == "spare_alignment_1")
                {
                    hasMask = true;
                    break;
                }
            }

            // With spare alignment fields, the mask goes into both of them and the seqID into the
            // value property, if one is named; without them, the mask goes into the value
            // property.
            if (hasMask)
            {
                //  set the spare alignment
                msgReq.SetProperty("spare_alignment_1", 0, bitMask);
                msgReq.SetProperty("spare_alignment_2", 0, bitMask);

                if (!String.IsNullOrEmpty(GetValueProperty()))
                {
                    //  set the bitmask field name
                    msgReq.SetProperty(GetValueProperty(), 0, seqID);
                }
            }
            else
            {
                //  set the bitmask field name
                msgReq.SetProperty(GetValueProperty(), 0, bitMask);
            }
        }

        // Hands the built message to the overload, which asks the connection for a new message.
        return CreateRequestMessage(connection, bitMask, msgReq);
    }

    internal virtual Ace.IMessage CreateRequestMessage(IPanelConnection connection, int bitMask, Ace.IMessage msgReq)
    {
        // Requests a message with the same id and the built message's data from the connection;
        // the async call is wrapped by ZalvaRel.Utilities.FromTask, whose result is returned.
        return ZalvaRel.Utilities.FromTask(async () =>
        {
            //  get the data and pass over
            return await connection.CreateMessage(msgReq.Info.Id, msgReq.GetData());
        }, null);
    }

    internal virtual Dictionary<String, Boolean> ProcessSuccessResponse(Ace.IMessage msgRsp)
    {
        Dictionary<String, Boolean> results = new Dictionary<string, bool>();

        // A null map yields an empty dictionary; keys cannot repeat because they come from a
        // dictionary.
        if (PropertyMap != null)
        {
            foreach (KeyValuePair<String, String> prop in PropertyMap)
            {
                results.Add(prop.Key, (bool)msgRsp.GetProperty(prop.Value, 0, typeof(Boolean)));
            }
        }

        return results;
    }

    /// <summary>
    /// After clearing, every status code can be reported again for any seqID.
    /// </summary>
    internal void ClearRecorded()
    {
        mResults.Clear();
    }

    private Dictionary<String, Boolean> ProcessResponse(Ace.IMessage msgRsp, Action<Int32, String> statusEvent, Action<Exception> errorHandler, Int32 seqID)
    {
        // A missing reply surfaces as a TimeoutException to the caller of Execute, not through
        // errorHandler.
        if (msgRsp == null)
        {
            throw new TimeoutException("No response received from panel!");
        }

        // Any message id other than the success id is checked for a status error and yields an
        // empty result; for CdcPanelCommand, the success id is "table_load_success".
        if (msgRsp != null && msgRsp.Info.Id != GetCommandIdProperty)
        {
            CheckForError(msgRsp, statusEvent, errorHandler, seqID);
            return new Dictionary<String, Boolean>();
        }

        //  process the success message
        Dictionary<String, Boolean> dict = ProcessSuccessResponse(msgRsp);

        //  get the message ack
        if (!String.IsNullOrEmpty(GetResultCodeProperty))
        {
            SetSequenceID((Int32)msgRsp.GetProperty(GetResultCodeProperty, 0, typeof(Int32)));
        }

        return dict;
    }

    private void CheckForError(Ace.IMessage msgRsp, Action<Int32, String> statusEvent, Action<Exception> errorHandler, Int32 seqID)
    {
        // Only status_response messages are reported; any other unexpected id produces no status
        // event.
        if (msgRsp.Info.Id == "status_response")
        {
            int result = (int)msgRsp.GetProperty("status_code", 0, typeof(Int32));

            // Code 1 is not reported, 3 uses AlreadyLoaded, 7 uses MaskZero and any other code
            // uses ErrorMsg with the code number; every report passes 0 as the status delegate's
            // first argument.
            switch (result)
            {
                case 1:
                    break;
                case 3:
                    if (AddToResultsDict(seqID, result))
                    {
                        statusEvent.Invoke(0, String.Format(Messages.AlreadyLoaded, GetDisplayName, seqID.ToString()));
                    }
                    break;
                case 7:
                    if (AddToResultsDict(seqID, result))
                    {
                        statusEvent.Invoke(0, String.Format(Messages.MaskZero, GetDisplayName, seqID.ToString()));
                    }
                    break;
                default:
                    if (AddToResultsDict(seqID, result))
                    {
                        statusEvent.Invoke(0, String.Format(Messages.ErrorMsg, GetDisplayName, result.ToString(), seqID.ToString()));
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Returns true when the code is new for this seqID. For example, with seqID 5, code 3 stores
    /// "3" and returns true, a second 3 returns false, and code 12 then stores "3, 12" and returns
    /// true.
    /// </summary>
    private Boolean AddToResultsDict(Int32 seqID, Int32 result)
    {
        if (!mResults.ContainsKey(seqID))
        {
            mResults.Add(seqID, result.ToString());

            return true;
        }
        else
        {
            String tempResults = mResults[seqID];

            //  message already exists for seqID
            if (tempResults.Contains(result.ToString()))
            {
                return false;
            }

            //  add new error message for seqID
            tempResults += ", " + result.ToString();

            //  update the results
            mResults[seqID] = tempResults;

            return true;
        }
    }

    /// <summary>
    /// The connection is stored before the request is built, and the sending callbacks run before
    /// ProcessResponse, so they see the request even when processing later throws.
    /// </summary>
    public virtual Dictionary<string, bool> Execute(Int32 objID, Int32 bitmask, IPanelConnection connection, Action<Int32, String> statusEvent, Action<Exception> errorHandler)
    {
        SetTimeout(objID);
        SetPanelConnection(connection);

        //  create thne request
        Ace.IMessage msgReq = CreateRequestMessage(connection, objID, bitmask);

        //  request event
        mSendingCallback?.Invoke(msgReq);

        //  process repsonse
        Dictionary<string, bool> results = ProcessResponse(msgReq, statusEvent, errorHandler, objID);

        //  modify the successes
        mResponseCallback?.Invoke(ref results, statusEvent, errorHandler);

        return results;
    }
}
