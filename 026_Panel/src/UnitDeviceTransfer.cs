/*
 * Lets one configured unit transfer data to or from a device through a command runner for writing
 * or a command template for reading. The constructor picks these helpers and a shared preparation
 * step from the XML children, ignoring children it does not know. Both Execute overloads choose
 * the direction by comparing the mode with the same two resolved names, and other modes do
 * nothing. Upload and Download run the whole transfer with no index list, while the indexed
 * overload passes the full list once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

using Classic.Panel;
using Classic.Panel.Connection;

using UdPluginApi.Utilities;

using ZalvaRel;

internal sealed class UnitDeviceTransfer : ConfigEntry2, IUnitDevice
{
    #region Fields
    /// <summary>
    /// Stays null when the XML has no matching child, so a write then throws a
    /// NullReferenceException.
    /// </summary>
    private readonly CommandRunner deviceWriteData;
    private readonly CommandTemplate deviceReadData;
    /// <summary>
    /// Shared by both directions and passed unchanged to either helper.
    /// </summary>
    private readonly PrepareData prepareData;
    #endregion

    #region Constructors
    public UnitDeviceTransfer(XmlNode nodeData) : base(nodeData)
    {
        // A repeated child of the same kind replaces the earlier helper, since the last match
        // wins.
        foreach (XmlNode nod in nodeData.ChildNodes)
        {
            var name = nod.Name;
            if (name == StringResolver.ResolveString(-296957922))
            {
                this.deviceWriteData = new CommandRunner(nod, this.Name());
            }
            else if (name == StringResolver.ResolveString(-296957933))
            {
                this.deviceReadData = new CommandTemplate(nod, this.Name());
            }
            else if (name == StringResolver.ResolveString(-296957854))
            {
                this.prepareData = new PrepareData(nod);
            }
        }
    }
    #endregion Constructors

    #region Methods
    public void Execute(IDbCommand command, ClassicConnection connection, Dictionary<string, object> parameters, string mode,
        Dictionary<string, object> clientParameters, IUdProgressIndicator progress, Func<string, string> nameConvertor, IntegerIterator indexes)
    {
        // The loop variable is unused: the first index triggers one full transfer with the whole
        // index list, and an empty list runs nothing; a null list throws.
        foreach (var index in indexes)
        {
            // The mode strings are the same names that select the children in the constructor.
            if (mode == StringResolver.ResolveString(-296957922))
            {
                this.deviceWriteData.Execute(command, this.prepareData, connection, parameters, this.Index(), this.Start(),
                    progress, nameConvertor, indexes);
            }
            else if (mode == StringResolver.ResolveString(-296957933))
            {
                this.deviceReadData.Execute(command, this.prepareData, connection, parameters, clientParameters, this.Index(), this.Start(),
                    progress, nameConvertor, indexes);
            }

            // Leaves the loop after the first pass, including when the mode matched neither
            // direction.
            break;
        }
    }

    /// <summary>
    /// Same dispatch without an index list; an unknown mode does nothing and raises no error.
    /// </summary>
    public void Execute(IDbCommand command, ClassicConnection connection, Dictionary<string, object> parameters, string mode,
        Dictionary<string, object> clientParameters, IUdProgressIndicator progress, Func<string, string> nameConvertor)
    {
        if (mode == StringResolver.ResolveString(-296957922))
        {
            this.Upload(command, connection, parameters, clientParameters, progress, nameConvertor);
        }
        else if (mode == StringResolver.ResolveString(-296957933))
        {
            this.Download(command, connection, parameters, clientParameters, progress, nameConvertor);
        }
    }

    public void Upload(IDbCommand command, ClassicConnection connection, Dictionary<string, object> parameters, Dictionary<string, object> clientParameters,
        IUdProgressIndicator progress, Func<string, string> nameConvertor)
    {
        // Passing null for the indexes asks the helper to handle the whole unit rather than chosen
        // indexes.
        this.deviceWriteData.Execute(command, this.prepareData, connection, parameters, this.Index(), this.Start(),
            progress, nameConvertor, null);
    }

    public void Download(IDbCommand command, ClassicConnection connection, Dictionary<string, object> parameters, Dictionary<string, object> clientParameters,
        IUdProgressIndicator progress, Func<string, string> nameConvertor)
    {
        // Unlike Upload, the read also receives the client parameters.
        this.deviceReadData.Execute(command, this.prepareData, connection, parameters, clientParameters, this.Index(), this.Start(),
            progress, nameConvertor, null);
    }

    #endregion
}
