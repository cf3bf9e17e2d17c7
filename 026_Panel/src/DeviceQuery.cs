/*
 * Reads objects from a panel device by sending request messages over a connection and collecting
 * the responses in a dictionary keyed by an integer index read from each response. The XML
 * constructor fills the configuration: message ids, the index property, a mode and optional name
 * helpers or a batch collector. QueryDevice and PollDeviceMessages either send one request or walk
 * an instance range, resuming after the highest index answered so far. QueryRanges goes through
 * the execution context instead, and hands off to the batch collector or to a single request when
 * those apply. Execute sorts every reply by its message id into responses kept, diagnostics
 * replies split into parts, and error replies that end the reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Classic.Panel;
using Classic.Panel.Connection;

using Ace;

using UdPluginApi.Utilities;

using ZalvaRel;

internal sealed partial class DeviceQuery
{
    #region Fields

    /// <summary>
    /// Entries built from matching child nodes; stays null when the XML has none, and always null
    /// after the four-argument constructor.
    /// </summary>
    protected readonly List<DevicePropertyData> DeviceProperties;

    /// <summary>
    /// Optional helper that can replace the request and response message ids per call; when null,
    /// GetRequestName and GetResonseName fall back to the configured ids.
    /// </summary>
    protected readonly DeviceNames Names;

    /// <summary>
    /// Created empty when a matching child node is present; no entries are added to it here.
    /// </summary>
    protected readonly Dictionary<string, string> Metadata;
    /// <summary>
    /// When non-null, QueryRanges skips its own range loop and hands the whole query to this
    /// collector.
    /// </summary>
    protected readonly DeviceMessageCollector Batch;
    /// <summary>
    /// Starts from a resolved default and can be overridden by an XML attribute; QueryRanges
    /// compares it with one resolved value to decide whether to skip ahead by a response's Count.
    /// </summary>
    protected readonly string Mode;
    /// <summary>
    /// Name of the integer property that each response carries as its dictionary key; Execute uses
    /// key 1 when this is null.
    /// </summary>
    protected readonly string PropertyName;
    /// <summary>
    /// Set from the last matching child node; null if the XML has none.
    /// </summary>
    protected readonly DeviceAll AllDevices;
    private string objectRequest;
    private string objectResponse;
    #endregion

    #region Constructors
    /// <summary>
    /// Direct setup without XML; Metadata, Batch, AllDevices and DeviceProperties stay null, so
    /// QueryRanges never takes the batch path for objects built here.
    /// </summary>
    public DeviceQuery(string request, string response, string statusProperty, DeviceNames names)
    {
        this.ObjectRequest(request);
        this.ObjectResponse(response);

        this.PropertyName = statusProperty;
        this.Mode = StringResolver.ResolveString(-296954545);

        this.DeviceProperties = null;
        this.Names = names;
    }

    /// <summary>
    /// Both ids start empty so that a node without those attributes still leaves non-null strings.
    /// </summary>
    public DeviceQuery(XmlNode nodeData)
    {
        this.ObjectRequest(string.Empty);
        this.ObjectResponse(string.Empty);

        this.Names = null;
        this.Metadata = null;

        this.Mode = StringResolver.ResolveString(-296954545);
        this.Batch = null;
        this.DeviceProperties = null;

        // Only four attribute names are accepted; any other attribute throws, which makes a typo
        // in the XML fail at load time.
        foreach (XmlAttribute atr in nodeData.Attributes)
        {
            var name = atr.Name;
            if (name == StringResolver.ResolveString(-296959442))
            {
                this.ObjectRequest(atr.Value);
            }
            else if (name == StringResolver.ResolveString(-296957328))
            {
                this.ObjectResponse(atr.Value);
            }
            else if (name == StringResolver.ResolveString(-296956930))
            {
                this.PropertyName = atr.Value;
            }
            else if (name == StringResolver.ResolveString(-296947773))
            {
                this.Mode = atr.Value;
            }
            else
            {
                throw new Exception(StringResolver.ResolveString(-296954530) + atr.Name);
            }
        }

        // Child nodes are matched by name; repeated entries of the list, name and batch kinds add
        // to one shared object created on first use, while an unknown child name throws.
        foreach (XmlNode nod in nodeData.ChildNodes)
        {
            var name = nod.Name;
            if (name == StringResolver.ResolveString(-296947629))
            {
                if (this.DeviceProperties == null)
                {
                    this.DeviceProperties = new List<DevicePropertyData>();
                }

                this.DeviceProperties.Add(new DevicePropertyData(nod));
            }
            else if (name == StringResolver.ResolveString(-296957425))
            {
                this.AllDevices = new DeviceAll(nod);
            }
            else if (name == StringResolver.ResolveString(-296959442))
            {
                if (this.Names == null)
                {
                    this.Names = new DeviceNames();
                }

                this.Names.Add(nod);
            }
            else if (name == StringResolver.ResolveString(-296956595))
            {
                if (this.Metadata == null)
                {
                    this.Metadata = new Dictionary<string, string>();
                }
            }
            else if (name == StringResolver.ResolveString(-296957435))
            {
                // This child kind is accepted but carries nothing this class reads.
                continue;
            }
            else if (name == StringResolver.ResolveString(-296954699))
            {
                if (this.Batch == null)
                {
                    this.Batch = new DeviceMessageCollector();
                }

                this.Batch.AddEntry(nod);
            }
            else
            {
                throw new Exception(StringResolver.ResolveString(-296954745) + nod.Name);
            }
        }
    }
    #endregion

    #region Properties
    public string GetRequestMessageId()
        => this.objectRequest;

    private void ObjectRequest(string value)
        => this.objectRequest = value;

    public string GetResponseMessageId()
        => this.objectResponse;

    private void ObjectResponse(string value)
        => this.objectResponse = value;

    #endregion

    #region Methods
    public DeviceAll GetAllDevices()
        => this.AllDevices;

    /// <summary>
    /// Executes an object request on a device.
    /// </summary>
    /// <param name="connection">The connection object.</param>
    /// <param name="aceClassType">AceClassType value.</param>
    /// <param name="devicePropertyLabel">The property that receives the class type, if any.</param>
    /// <param name="parameters">The dictionary of parameters.</param>
    /// <param name="kind">The kind of device channel.</param>
    /// <param name="from">The first object instance.</param>
    /// <param name="to">The last object instance.</param>
    /// <param name="offset">The offset added to the object instances.</param>
    /// <param name="multipleResponses">A flag that more than one response is expected.</param>
    /// <param name="progress">The progress object for logging of events captured while executing a message.</param>
    /// <param name="nameConvertor">The name converter.</param>
    /// <param name="indexes">The indexes to read one by one, if any.</param>
    /// <returns>Returns the dictionary of responses where key is an index and value is a response object.</returns>
    public Dictionary<int, IMessage> QueryDevice(ClassicConnection connection, int aceClassType, string devicePropertyLabel, Dictionary<string, object> parameters,
        DeviceKind kind, int from, int to, int offset, bool multipleResponses, IUdProgressIndicator progress, Func<string, string> nameConvertor, IntegerIterator indexes)
    {
        // Sends either a single request or a polled range, depending on whether from equals to.
        var dictionary = new Dictionary<int, IMessage>();

        var sender = kind == DeviceKind.Default
            ? (ISender)connection.CreateDGPDevice(aceClassType)    // send generic message to device by device id
            : connection.CreateRASDevice(aceClassType);   // send generic message to device's individual RAS channel

        // create a request from the connection
        var requestMessage = connection.CreateMessage(this.GetRequestMessageId());

        // insert the object type property if it is defined
        if (!string.IsNullOrEmpty(devicePropertyLabel))
        {
            // Property index 0 receives the class type value itself.
            requestMessage.SetProperty(devicePropertyLabel, 0, aceClassType);
        }

        // A single instance is read with one request and one reply; the error flag from Execute is
        // discarded, so an error reply just yields an empty dictionary.
        if (from == to)
        {
            return this.Execute(connection, sender, requestMessage, progress, connection.GetConnectionTimeout() + 1000, connection.GetRetries(), out var isRespondUnreadable);
        }

        // The offset becomes the index step, so instances from+offset through to+offset are
        // requested.
        return this.PollDeviceMessages(connection, sender, from, to, offset, this.PropertyName, progress, nameConvertor, indexes);
    }

    /// <summary>
    /// Sends requests until all object instances of the range have been answered.
    /// </summary>
    /// <returns>Returns the dictionary of responses where key is an index and value is a response object.</returns>
    public Dictionary<int, IMessage> PollDeviceMessages(ClassicConnection connection, ISender sender, int from, int to, int indexStep, string idProp,
        IUdProgressIndicator progress, Func<string, string> nameConvertor, IntegerIterator indexes)
    {
        // Both ends are shifted by the step; for example from 1, to 5, step 100 polls instances
        // 101 through 105.
        var objectInstance = from + indexStep;
        var last = to + indexStep;

        var messages = new Dictionary<int, IMessage>();
        if (indexes != null)
        {
            // if device index get comaprasion with list - one by one
            foreach (var actualIndex in indexes)
            {
                var isRespondUnreadable = false;
                this.ExecuteRange(connection, sender, progress, messages, out isRespondUnreadable, actualIndex, actualIndex);
            }
        }
        else
        {
            do
            {
                var hasIndexes = false;

                var sendMessage = connection.CreateMessage(this.GetRequestMessageId());
                // For this one request id both index properties get the same instance, asking for
                // exactly one object per round.
                if (this.GetRequestMessageId() == StringResolver.ResolveString(-296954656))
                {
                    sendMessage.SetProperty(StringResolver.ResolveString(-296948008), 0, objectInstance);
                    sendMessage.SetProperty(StringResolver.ResolveString(-296948181), 0, objectInstance);
                }
                else if (this.HasIndexAndCount(sendMessage))
                {
                    sendMessage.SetProperty(StringResolver.ResolveString(-296948008), 0, objectInstance);
                    sendMessage.SetProperty(StringResolver.ResolveString(-296948181), 0, last);
                    hasIndexes = true;
                }
                else
                {
                    // Requests without the index property carry only the instance number in the
                    // configured property.
                    sendMessage.SetProperty(this.PropertyName, 0, objectInstance);
                }

                var hasError = false;
                var results = this.Execute(connection, sender, sendMessage, progress, connection.GetConnectionTimeout() + 1000, connection.GetRetries(), out hasError);
                if (hasIndexes && results.Any() == false)
                {
                    break;
                }

                foreach (var result in results)
                {
                    // Dictionary.Add throws if a device answers an index already collected in an
                    // earlier round.
                    messages.Add(result.Key, result.Value);
                }

                // An error reply ends the polling, but responses gathered before it are still
                // returned.
                if (hasError)
                {
                    break;
                }

                // Resumes after the highest index answered, or the next instance when nothing came
                // back; for example keys 101 to 103 make the next round start at 104.
                objectInstance = (results.Any() ? results.Keys.Max() : objectInstance) + 1;
            } while (objectInstance <= last);
        }

        return messages;
    }

    #region private executes
    /// <summary>
    /// Sends one request for from..to and adds its replies to the shared dictionary; returns -1
    /// after an error or an empty reply, otherwise the highest key received.
    /// </summary>
    private int ExecuteRange(ClassicConnection connection, ISender sender, IUdProgressIndicator progress, Dictionary<int, IMessage> messages, out bool status, int from, int to)
    {
        var sendMessage = connection.CreateMessage(this.GetRequestMessageId());
        if (this.HasIndexAndCount(sendMessage))
        {
            sendMessage.SetProperty(StringResolver.ResolveString(-296948008), 0, from);
            sendMessage.SetProperty(StringResolver.ResolveString(-296948181), 0, to);
        }
        else
        {
            sendMessage.SetProperty(this.PropertyName, 0, from);
        }

        status = false;
        var results = this.Execute(connection, sender, sendMessage, progress, connection.GetConnectionTimeout() + 1000, connection.GetRetries(), out status);
        foreach (var result in results)
        {
            messages.Add(result.Key, result.Value);
        }

        if (status)
        {
            return -1;
        }

        return results.Any() ? results.Keys.Max() : -1;
    }

    private void ReportErrorRecieved(IMessage message, IUdProgressIndicator progress)
    {
        // A class value of 1 is not reported; any other value becomes a warning, and nothing is
        // logged when progress is null.
        var errorClass = (int)message.GetProperty(StringResolver.ResolveString(-296950372), 0, typeof(int));
        if (errorClass != 1 && progress != null)
        {
            var output = string.Format(ResourceStrings.GetLocalizedText30(), errorClass);
            progress.Warn(output, new Exception(output));
        }
    }

    private void ReportStatusRecieved(IMessage message, IUdProgressIndicator progress)
    {
        message.GetProperty(StringResolver.ResolveString(-296947893), 0, typeof(int));
        // Warns when the result property, read as an OperationResult, is anything but performed.
        if ((OperationResult)message.GetProperty(StringResolver.ResolveString(-296957328), 0, typeof(int)) != OperationResult.performed && progress != null)
        {
            var output = string.Format(ResourceStrings.GetLocalizedText30(), message.ToString());
            progress.Warn(output, new Exception(output));
        }
    }

    private void SplitDiagnosticsResult(ClassicConnection connection, Dictionary<int, IMessage> dictionary, IMessage message, IUdProgressIndicator progress)
    {
        IMessage[] messages = null;

        // A reply that cannot be split is swallowed here and yields no entries.
        try
        {
            messages = connection.SplitMessage(message);
        }
        catch
        {
            messages = null;
        }

        if (messages != null)
        {
            foreach (IMessage msg in messages)
            {
                // Only parts whose id equals the configured response id are kept, each keyed by
                // its own index property; a repeated key throws from Dictionary.Add.
                if (StringComparer.InvariantCulture.Equals(msg.Info.Id, this.GetResponseMessageId()))
                {
                    int key = (int)msg.GetProperty(this.PropertyName, 0, typeof(int));
                    dictionary.Add(key, msg);
                }
            }
        }
    }

    /// <summary>
    /// Sends a request and collects its responses.
    /// </summary>
    /// <param name="connection">The connection object.</param>
    /// <param name="sender">The sender object for carring on sending and receiveing the message.</param>
    /// <param name="sendMessage">The request message.</param>
    /// <param name="progress">The progress object for logging of events captured while executing a message.</param>
    /// <param name="timeout">The timeout of the request.</param>
    /// <param name="retries">The number of retries.</param>
    /// <param name="status">Set when an error response ends the reading.</param>
    /// <returns>Returns the dictionary of responses where key is an index and value is a response object.</returns>
    private Dictionary<int, IMessage> Execute(ClassicConnection connection, ISender sender, IMessage sendMessage, IUdProgressIndicator progress, int timeout, int retries, out bool status)
    {
        // BeginSend followed at once by EndSend waits for the reply, using the given timeout and
        // retry count.
        var anotherMsgResponse = sender.EndSend(sender.BeginSend(sendMessage, timeout, retries, null, null));
        var messages = new Dictionary<int, IMessage>();
        status = false;

        // Ids are compared with invariant-culture string equality, so the configured response id
        // must match the reply's id.
        if (StringComparer.InvariantCulture.Equals(anotherMsgResponse.Info.Id, this.GetResponseMessageId()))
        {
            // When no index property is configured, the single response is stored under key 1.
            var key = this.PropertyName != null ? (int)anotherMsgResponse.GetProperty(this.PropertyName, 0, typeof(int)) : 1;
            messages.Add(key, anotherMsgResponse);
        }
        else if (StringComparer.InvariantCulture.Equals(anotherMsgResponse.Info.Id, StringResolver.ResolveString(-296948219)))
        {
            // split message return diagnostics result
            this.SplitDiagnosticsResult(connection, messages, anotherMsgResponse, progress);
        }
        else if (StringComparer.InvariantCulture.Equals(anotherMsgResponse.Info.Id, StringResolver.ResolveString(-296950389)))
        {
            // ERROR
            this.ReportErrorRecieved(anotherMsgResponse, progress);

            // Setting status tells callers to stop polling; the returned dictionary is empty in
            // this case.
            status = true;
        }
        else if (StringComparer.Ordinal.Equals(anotherMsgResponse.Info.Id, StringResolver.ResolveString(-296954679))
            && StringComparer.Ordinal.Equals(sendMessage.Info.Id, StringResolver.ResolveString(-296954835)))
        {
            // invalid element in data object
            // not all of elements are register for receiving RAS requests

            status = true;
        }
        else if (anotherMsgResponse.Info.Id == StringResolver.ResolveString(-296954679) || anotherMsgResponse.Info.Id == StringResolver.ResolveString(-296954855))
        {
            // ERROR
            this.ReportStatusRecieved(anotherMsgResponse, progress);

            status = true;
        }
        else
        {
            // An unexpected reply id is logged as a warning but leaves status false, so polling
            // callers carry on with an empty result.
            var output = string.Format(ResourceStrings.GetLocalizedText17(), anotherMsgResponse.Info.Id, sendMessage.Info.Id);
            progress.Warn(output, new Exception(output));
        }

        return messages;
    }

    private bool HasIndexAndCount(IMessage message)
    {
        // The indexer can throw when the property is not defined for the message; that case is
        // treated as no index property.
        try
        {
            if (message.Info.Properties[StringResolver.ResolveString(-296948008)] != null)
            {
                return true;
            }

            return false;
        }
        catch
        {
            return false;
        }
    }
    #endregion

    /// <summary>
    /// Reads the objects of all index ranges of the context.
    /// </summary>
    /// <param name="source">The execution context.</param>
    /// <returns>Returns the dictionary of responses where key is an index and value is a response object.</returns>
    public Dictionary<int, IMessage> QueryRanges(ExecutionContext source)
    {
        // Chooses batch mode first, then the single-request mode when errors are to be skipped,
        // and only otherwise walks the ranges itself.
        var dictionary = new Dictionary<int, IMessage>();

        if (this.Batch != null)
        {
            return this.ExecuteMultipleType(source);
        }

        if (source.IsSkipErrors())
        {
            return this.ExecuteSingleType(source);
        }

        // Each contiguous run of the iterator is read separately, shifted by the context's current
        // index.
        foreach (var intIterator in source.GetIterator().SplitByRange())
        {
            var begin = intIterator.First() + source.GetCurrentIndex();
            var end = intIterator.Last() + source.GetCurrentIndex();

            for (var index = begin; index <= end; index++)
            {
                var request = source.GetClassicConnection().CreateMessage(this.GetRequestName(source.GetParameterValues()));
                request.SetProperty(StringResolver.ResolveString(-296948008), 0, index);
                // Every request asks for objects from the current index up to the end of this run.
                request.SetProperty(StringResolver.ResolveString(-296948181), 0, end);

                var response = source.GetClassicConnection().ExecuteMessage(request);

                if (StringComparer.InvariantCulture.Equals(response.Info.Id, this.GetResonseName(source.GetParameterValues(), response)))
                {
                    var idx = (int)response.GetProperty(this.PropertyName, 0, typeof(int));
                    dictionary.Add(idx, response);

                    // Jumping to the returned index skips instances the device did not report; the
                    // loop's increment then moves past it.
                    if (idx > index)
                    {
                        index = idx;
                    }

                    if (this.Mode == StringResolver.ResolveString(-296956477))
                    {
                        // In this mode a response covers Count objects; for example index 12 with
                        // Count 3 moves index to 14, and the increment makes the next request
                        // start at 15.
                        index += response.Count - 1;
                    }
                }
                else if (StringComparer.InvariantCulture.Equals(response.Info.Id, StringResolver.ResolveString(-296948219)))
                {
                    // A diagnostics reply is split into parts, and each part must carry the
                    // expected response id or the whole query throws.
                    foreach (var msg in source.GetClassicConnection().SplitMessage(response))
                    {
                        if (StringComparer.InvariantCulture.Equals(msg.Info.Id, this.GetResonseName(source.GetParameterValues(), msg)))
                        {
                            var idx = (int)msg.GetProperty(this.PropertyName, 0, typeof(int));
                            dictionary.Add(idx, msg);

                            if (idx > index)
                            {
                                index = idx;
                            }

                            if (this.Mode == StringResolver.ResolveString(-296956477))
                            {
                                index += msg.Count - 1;
                            }
                        }
                        else
                        {
                            throw new Exception(StringResolver.ResolveString(-296954756) + msg.Info.Id + StringResolver.ResolveString(-296954792) + this.GetResonseName(source.GetParameterValues(), msg));
                        }
                    }
                }
                else if (StringComparer.InvariantCulture.Equals(response.Info.Id, StringResolver.ResolveString(-296950389)))
                {
                    var value = (int)response.GetProperty(StringResolver.ResolveString(-296950372), 0, typeof(int));
                    // Error class 1 ends the current run by moving the index to its end; every
                    // other error class throws.
                    if (value == 1)
                    {
                        index = end;
                    }
                    else
                    {
                        throw new Exception(StringResolver.ResolveString(-296953950) + response.Info.Id + StringResolver.ResolveString(-296953978) + value.ToString());
                    }
                }
                else
                {
                    // Any other reply id throws, naming both the id received and the id expected.
                    throw new Exception(StringResolver.ResolveString(-296954756) + response.Info.Id + StringResolver.ResolveString(-296954792) + this.GetResonseName(source.GetParameterValues(), response));
                }
            }
        }
        return dictionary;
    }

    /// <summary>
    /// Prefers the per-call request id from Names when it gives one, otherwise uses the configured
    /// id.
    /// </summary>
    private string GetRequestName(Dictionary<string, object> parameters)
    {
        if (this.Names == null)
        {
            return this.GetRequestMessageId();
        }

        var helperRequest = this.Names.GetRequest(parameters);
        if (helperRequest != null)
        {
            return helperRequest;
        }

        return this.GetRequestMessageId();
    }

    /// <summary>
    /// Same fallback as GetRequestName; Names may pick the id from the reply itself, and
    /// ExecuteSingleType passes null for it.
    /// </summary>
    private string GetResonseName(Dictionary<string, object> parameters, IMessage response)
    {
        if (this.Names == null)
        {
            return this.GetResponseMessageId();
        }

        var helperResponse = this.Names.GetResponse(parameters, response);

        if (helperResponse != null)
        {
            return helperResponse;
        }

        return this.GetResponseMessageId();
    }

    private Dictionary<int, IMessage> ExecuteMultipleType(ExecutionContext source)
    {
        return this.Batch.Collect(source, this.Names);
    }

    /// <summary>
    /// Sends one request for the whole iterator span; callers reach it when the context says errors
    /// are to be skipped.
    /// </summary>
    private Dictionary<int, IMessage> ExecuteSingleType(ExecutionContext source)
    {
        var dictionary = new Dictionary<int, IMessage>();
        var hasRange = false;

        var requestName = this.GetRequestName(source.GetParameterValues());
        var request = source.GetClassicConnection().CreateMessage(requestName);
        if (source.GetIterator() != null)
        {
            var first = source.GetIterator().First();
            var last = source.GetIterator().Last();
            // The index properties are set only for a real span where first is less than last; if
            // setting them throws, the request goes out without them and is treated as a single
            // instance.
            if (first < last)
            {
                try
                {
                    request.SetProperty(StringResolver.ResolveString(-296948008), 0, first + source.GetCurrentIndex());
                    request.SetProperty(StringResolver.ResolveString(-296948181), 0, last + source.GetCurrentIndex());
                    hasRange = true;
                }
                catch (Exception)
                {
                }
            }
        }

        var response = source.GetClassicConnection().ExecuteMessage(request);
        if (response == null)
        {
            // A null reply gives an empty result rather than an error.
            return dictionary;
        }

        var responseName = this.GetResonseName(source.GetParameterValues(), null);
        if (StringComparer.InvariantCulture.Equals(response.Info.Id, responseName))
        {
            // The key is the iterator's unshifted first value for a span, or its single value
            // otherwise, while the request itself used shifted indexes.
            dictionary.Add(hasRange ? source.GetIterator().First() : source.GetIterator().Single(), response);
        }
        else if (StringComparer.InvariantCulture.Equals(response.Info.Id, StringResolver.ResolveString(-296950389)))
        {
            var errorClass = (int)response.GetProperty(StringResolver.ResolveString(-296950372), 0, typeof(int));
            // Error class 7 returns an empty result; class 1 falls through to the same empty
            // result, and any other class throws.
            if (errorClass == 7)
            {
                return dictionary;
            }

            if (errorClass != 1)
            {
                throw new Exception(StringResolver.ResolveString(-296953950) + response.Info.Id + StringResolver.ResolveString(-296953978) + errorClass.ToString());
            }
        }
        else
        {
            throw new Exception(StringResolver.ResolveString(-296954756) + response.Info.Id + StringResolver.ResolveString(-296954792) + this.GetResonseName(source.GetParameterValues(), null));
        }

        return dictionary;
    }

    #endregion
}
