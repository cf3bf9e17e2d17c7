/*
 * Gives access to the database and panel connections and a retry limit, and receives errors to
 * report.
 */
using System;
using System.Data;
using BraleNix.Panel.Connection;

internal interface IPanelHost
{
    IDbConnection GetDbConnection();
    PanelConnection GetPanelConnection();
    int GetRetryLimit();
    void ReportError(Exception error);
}
