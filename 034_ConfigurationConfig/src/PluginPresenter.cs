using System;
using System.Collections.Generic;
using System.Diagnostics;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// Service class in the configuration program that handles opening different support forms.
/// </summary>
internal sealed class PluginPresenter : IPresenterService
{
    private readonly ICustomerSitePresenter _customerSitePresenter;
    private readonly IUdDbConnectionFactory _connectionFactory;
    private readonly IUdFailureLog _failureLog;
    private readonly IUserService _userService;
    private readonly IUserCustomerManager _userCustomerManager;
    private readonly IGroupService _groupService;
    private readonly IUserPermissionStore _userPermissionStore;
    private readonly IGroupPermissionStore _groupPermissionStore;

    /// <summary>
    /// Constructor that injects needed dependencies into the class
    /// </summary>
    /// <param name="customerSitePresenter">Instance of a ICustomerSitePresenter implementation to manage opening customer and site forms</param>
    /// <param name="connectionFactory">Instance of a IUdDbConnectionFactory implementation to open database connections</param>
    /// <param name="failureLog">Instance of a IUdFailureLog implementation to write failures to the log</param>
    /// <param name="userService">Instance of a IUserService implementation to manage data in the user table in the database</param>
    /// <param name="userCustomerManager"></param>
    /// <param name="groupService"></param>
    /// <param name="userPermissionStore"></param>
    /// <param name="groupPermissionStore"></param>
    internal PluginPresenter(ICustomerSitePresenter customerSitePresenter, IUdDbConnectionFactory connectionFactory, IUdFailureLog failureLog, IUserService userService, 
                             IUserCustomerManager userCustomerManager, IGroupService groupService, IUserPermissionStore userPermissionStore, IGroupPermissionStore groupPermissionStore)
    {
        _customerSitePresenter = customerSitePresenter;
        _connectionFactory = connectionFactory;
        _failureLog = failureLog;
        _userService = userService;
        _userCustomerManager = userCustomerManager;
        _groupService = groupService;
        _userPermissionStore = userPermissionStore;
        _groupPermissionStore = groupPermissionStore;
    }

    /// <summary>
    /// See IPresenterService.ShowActivityReport
    /// </summary>
    void IPresenterService.ShowActivityReport(string password)
    {
        // Disposing the form after ShowDialog releases its handles; a modal form is not disposed
        // automatically when it closes.
        using (ActivityReportForm form = new ActivityReportForm(_connectionFactory, _failureLog, password))
        {
            form.ShowDialog();
        }
    }

    /// <summary>
    /// See IPresenterService.CleanupActivityLog
    /// </summary>
    void IPresenterService.CleanupActivityLog(int operatorId, Action<int> deleteAdditionalData)
    {
        using (ExportForm form = new ExportForm(_connectionFactory, _failureLog, operatorId, deleteAdditionalData))
        {
            form.ShowDialog();
        }
    }

    /// <summary>
    /// See IPresenterService.ShowcustomersAndSites
    /// </summary>
    bool IPresenterService.ShowCustomersAndSites(IAuthorizationManager authManager)
    {
        ICustomerSiteView view;
        // The object returned by CreateSiteView is disposed once the view is closed; a null
        // argument is passed where a selection or owner could go.
        using (_customerSitePresenter.CreateSiteView(false, null, out view))
        {
            bool result;
            // The outcome comes back through the out parameter and is returned unchanged to the
            // caller.
            _customerSitePresenter.ShowCustomerSiteView(view, authManager, null, out result);
            return result;
        }
    }

    /// <summary>
    /// See IPresenterService.ShowHelp
    /// </summary>
    void IPresenterService.ShowHelp(string helpFile)
    {
        // With the default UseShellExecute in .NET Framework, the help file opens in the program
        // registered for its type.
        var proc = new Process();
        try
        {
            proc.StartInfo.FileName = helpFile;
            proc.Start();
        }
        catch { }
    }

    /// <summary>
    /// See IPresenterService.ShowOperatorGroups
    /// </summary>
    void IPresenterService.ShowOperatorGroups(bool login, int? userId)
    {
        GroupPickerForm.OpenGroupForm(_userService, _groupService, _groupPermissionStore, login, userId);
    }

    /// <summary>
    /// See IPresenterService.ShowPermissions
    /// </summary>
    void IPresenterService.ShowPermissions(int? userId, int? groupId)
    {
        // Nothing opens when no user is found for userId.
        User user = _userService.GetById(userId);
        if (user != null)
        {
            // Sites are loaded first because GetCustomerSites takes them to build the
            // customer–site mapping handed to the form.
            List<NameIdPair> sites = SiteData.GetAllSites(_connectionFactory);
            using (PermissionsForm form = new PermissionsForm(CustomerData.GetAllCustomers(_connectionFactory), 
                                                              CustomerData.GetCustomerSites(_connectionFactory, sites),
                                                              _userCustomerManager, _groupService, _userPermissionStore, user, groupId))
            {
                form.ShowDialog();
            }
        }
    }
}
