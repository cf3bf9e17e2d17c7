/*
 * Builds an XML report of controller values. The constructor creates fifteen entries that share
 * one ControllerReadGenericValues request: eight for controller ids 1 to 8 and seven owner entries
 * for ids 1 to 7. Each entry has a callback that writes one element to the base writer, named
 * ControllerResult or ControllerOwnerIdResult. The element holds the controller id and then either
 * contents text or a Fault element.
 */
using System;
using System.Xml;
using Ace;
using Ace.Ats;

internal sealed class XmlFaultReport : FaultReportBase
{
    internal XmlFaultReport(
        ControlPort port,
        XmlWriter localWriter
        )
        : base(port, localWriter, "RequestControllersResponse")
    {
        // One request message is created here and shared by all fifteen entries.
        IMessage controllerReadGenericValuesMessage = CreateRequestMessage("ControllerReadGenericValues");

        for (int i = 1; i <= 8; i++)
        {
            FaultEntry command = new FaultEntry(false, true, i,
                controllerReadGenericValuesMessage, HandleResponseMessage);
            Add(command);
        }

        // The owner entries reverse both boolean flags of the entries above and send their replies
        // to HandleOwnerResponseMessage.
        for (int i = 1; i <= 7; i++)
        {
            FaultEntry command = new FaultEntry(
                true,
                false,
                i,
                controllerReadGenericValuesMessage,
                HandleOwnerResponseMessage
                );

            Add(command);
        }
    } // end of XmlFaultReport

    private void HandleResponseMessage(FaultEntry command, IMessage response, AtsFaultException fault)
    {
        HandleResponseMessage("ControllerResult", command.GetControllerId(), response, fault);
    } // end of HandleResponseMessage

    private void HandleOwnerResponseMessage(FaultEntry command, IMessage response, AtsFaultException fault)
    {
        HandleResponseMessage("ControllerOwnerIdResult", command.GetControllerId(), response, fault);
    } //  end of HandleOwnerResponseMessage

    /// <summary>
    /// A fault takes priority over the response. When both are null, nothing is written and this
    /// entry leaves no element.
    /// </summary>
    private void HandleResponseMessage(string elementName, int controllerId, IMessage response, AtsFaultException fault)
    {
        if (fault != null)
        {
            HandleFaultResult(GetWriter(), elementName, controllerId, fault);
            return;
        }

        if (response != null)
        {
            // Contents come from ErrorMessage only for responses whose Id is
            // PanelControllerValueResult; any other response gives null contents.
            string message = "PanelControllerValueResult".Equals(response.Info.Id)
                                 ? (string) response.GetProperty("ErrorMessage", 0, typeof (string))
                                 : null;

            HandleSuccessResult(GetWriter(), elementName, controllerId, message);
        }
    } // end of HandleResponseMesage

    private static void HandleSuccessResult(XmlWriter writer, string elementName, int controllerId, string contents)
    {
        writer.WriteStartElement(elementName);
        writer.WriteElementString("ControllerId", controllerId.ToString());
        writer.WriteElementString("Contents", contents);
        writer.WriteEndElement();
    } // end of HandleSuccessResult

    private static void HandleFaultResult(XmlWriter writer, string elementName, int controllerId, AtsFaultException e)
    {
        writer.WriteStartElement(elementName);
        writer.WriteElementString("ControllerId", controllerId.ToString());
        writer.WriteStartElement("Fault");
        // The code goes in an attribute and the message becomes element text, so a fault with code
        // 5 gives a Fault element with Code 5 and the message inside.
        writer.WriteAttributeString("Code", e.Code.ToString());
        writer.WriteValue(e.Message);
        writer.WriteEndElement();
        writer.WriteEndElement();
    } // end of HandleFaultResult
}; // end of XmlFaultReport
