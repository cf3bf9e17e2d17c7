/*
 * Lets a property grid edit one camera's remote login. A modal dialog is offered only when exactly
 * one key is selected, and it is pre-filled with the stored login. If the dialog is confirmed with
 * both fields filled, SaveCredentials hashes them through the factory, replaces the camera's row
 * and copies the login to dependent cameras in one transaction. If both fields are empty, the row
 * is deleted. If only one is filled, nothing is written. All queries use the connection of the
 * PropBag's command and the first key value as the camera id.
 */
using ZENBEZA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class RemoteCredentialsEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Turns the typed login and password into the RemoteCredentials login, salt and hash that
    /// SaveCredentials writes.
    /// </summary>
    private readonly IRemoteCredentialsFactory credentialsFactory;
    /// <summary>
    /// A fresh dialog is created for each edit and disposed when that edit ends.
    /// </summary>
    private readonly Func<IRemoteCredentialsForm> credentialsFormFactory;

    internal RemoteCredentialsEditor(
        IRemoteCredentialsFactory remoteCredentialsFactory,
        Func<IRemoteCredentialsForm> remoteCredentialsFormFactory)
    {
        credentialsFactory = remoteCredentialsFactory;
        credentialsFormFactory = remoteCredentialsFormFactory;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // The button is offered only for a single selected item. With none or several keys the
        // style is None, and EditValue always works on keyValues[0].
        if (context != null &&
            context.Instance is PropBag propBag &&
            propBag.AdditionlData.keyValuesList?.Count == 1)
        {
            return UITypeEditorEditStyle.Modal;
        }

        return UITypeEditorEditStyle.None;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider svcprovider, object value)
    {
        // The service is only tested, never used. Without it the value comes back unchanged and no
        // database work happens.
        if (!(svcprovider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService))
        {
            return value;
        }
        PropBag instance = (PropBag)context.Instance;
        IList<long> keyValues = instance.AdditionlData.keyValuesList;
        using (IRemoteCredentialsForm dialog = credentialsFormFactory())
        {
            // The dialog starts with the stored login, or with an empty string when the camera has
            // no credentials row.
            dialog.Login = GetLogin(instance.DBCommand.Connection, keyValues[0]);
            if (!dialog.Edit())
            {
                return value;
            }
            // The property value becomes the marker text "CameraCredentialsIsSet", never the
            // password itself.
            if (!string.IsNullOrEmpty(dialog.Login) && !string.IsNullOrEmpty(dialog.Password))
            {
                SaveCredentials(instance.DBCommand.Connection, keyValues[0], credentialsFactory.Compute(dialog.Login, dialog.Password));
                return "CameraCredentialsIsSet";
            }
            // Clearing both fields removes the stored credentials and empties the displayed value.
            // A half-filled dialog falls through to return the old value.
            if (string.IsNullOrEmpty(dialog.Login) && string.IsNullOrEmpty(dialog.Password))
            {
                DeleteCredentials(instance.DBCommand.Connection, keyValues[0]);
                return string.Empty;
            }
        }

        return value;
    }

    public override object ToDisplayValue(List<object[]> DBvalues, TypeMaker typeMaker)
    {
        // The display text is the second column of the first row, and a database null is shown as
        // an empty string.
        object value = DBvalues[0][1];
        if (DBNull.Value == value)
        {
            return string.Empty;
        }
        return value;
    }
    private string GetLogin(IDbConnection connection, long itemKey)
    {
        string result;
        using (IDbCommand credentialsCommand = connection.CreateCommand())
        {
            credentialsCommand.CommandText =
                "SELECT " +
                "    Login " +
                "FROM " +
                "    Camera_credentials " +
                "WHERE " +
                "    CAMERA_ID = @cameraId;";
            credentialsCommand.AddParameter("@cameraId", DbType.Int32).Value = itemKey;
            object login = credentialsCommand.ExecuteScalar();
            // ExecuteScalar gives null when there is no row and DBNull when Login is null. Both
            // become an empty string.
            result = login != null && !(login is DBNull) ? Convert.ToString(login) : string.Empty;
        }
        return result;
    }
    private void DeleteCredentials(IDbConnection connection, long itemKey)
    {
        using (IDbCommand delCmd = connection.CreateCommand())
        {
            // This runs without a transaction. Deleting a camera that has no row simply affects
            // nothing.
            delCmd.CommandText = "DELETE FROM Camera_credentials WHERE CAMERA_ID = @cameraId";
            delCmd.AddParameter("@cameraId", DbType.Int32).Value = itemKey;
            delCmd.ExecuteNonQuery();
        }
    }
    /// <summary>
    /// Replaces the hashed credentials and adds the login for every camera whose MAIN_CAM_ID is this
    /// camera, all in one transaction; any throw before Commit leaves nothing written.
    /// </summary>
    private void SaveCredentials(IDbConnection connection, long itemKey, RemoteCredentials credentials)
    {
        using (IDbTransaction transaction = connection.BeginTransaction())
        {
            using (IDbCommand insCmd = connection.CreateCommand())
            {
                insCmd.Transaction = transaction;
                // Delete-then-insert replaces any existing row, so a camera ends up with at most
                // the one row written here. One command object carries every statement, so the
                // transaction is attached only once.
                insCmd.CommandText = "DELETE FROM Camera_credentials WHERE CAMERA_ID = @cameraId";
                insCmd.AddParameter("@cameraId", DbType.Int32).Value = itemKey;
                insCmd.ExecuteNonQuery();
                // Each statement declares its own parameters. Without clearing, @cameraId would be
                // added twice to the next statement.
                insCmd.Parameters.Clear();
                insCmd.CommandText =
                    "INSERT INTO Camera_credentials " +
                    "    ( " +
                    "        Login, " +
                    "        Salt, " +
                    "        Hash, " +
                    "        CAMERA_ID, " +
                    "        CRED_TYPE " +
                    "    ) " +
                    "VALUES " +
                    "    ( " +
                    "        @login, " +
                    "        @salt, " +
                    "        @hash, " +
                    "        @cameraId, " +
                    "        0 " +
                    "    );";
                // Parameter sizes are 32 for the login, 16 for the salt and 32 for the hash.
                // CRED_TYPE is written as the fixed 0 in the SQL.
                insCmd.AddParameter("@login", DbType.String, 32).Value = credentials.Login;
                insCmd.AddParameter("@salt", DbType.Binary, 16).Value = credentials.Salt;
                insCmd.AddParameter("@hash", DbType.Binary, 32).Value = credentials.Hash;
                insCmd.AddParameter("@cameraId", DbType.Int32).Value = itemKey;
                // Exactly one inserted row is expected. Any other count throws before Commit.
                if (insCmd.ExecuteNonQuery() != 1)
                {
                    throw new InvalidOperationException("Insertion of new remote credentials row was not successful.");
                }
                insCmd.Parameters.Clear();
                insCmd.CommandText = "SELECT ID FROM GENERATORCONTROLLER_CAMCRDS WHERE CAMERA_ID = @cameraId";
                insCmd.AddParameter("@cameraId", DbType.Int32).Value = itemKey;
                // This takes the ID from the first GENERATORCONTROLLER_CAMCRDS row for this
                // camera, or null if there is none, and binds it as @controllerId for the
                // dependents.
                object controllerId = insCmd.ExecuteScalar();
                insCmd.Parameters.Clear();
                // remote credentials propagation to other connected devices:
                insCmd.CommandText =
                    "INSERT INTO GENERATORCONTROLLER_CAMCRDS " +
                    "    ( " +
                    "        CAMERA_ID, " +
                    "        CONTROLLER_ID, " +
                    "        LOGIN " +
                    "    ) " +
                    "SELECT " +
                    "    camdependent.ID, " +
                    "    @controllerId, " +
                    "    @login " +
                    "FROM " +
                    "    DEVICE camera " +
                    "JOIN " +
                    "    DEVICE camdependent ON camdependent.MAIN_CAM_ID = camera.ID " +
                    "WHERE " +
                    "    camera.ID = @cameraId " +
                    "        AND " +
                    "    ( " +
                    "        SELECT " +
                    "            ID " +
                    "        FROM " +
                    "            GENERATORCONTROLLER_CAMCRDS cc " +
                    "        WHERE " +
                    "            cc.CAMERA_ID = camdependent.ID " +
                    "                AND " +
                    "            cc.CONTROLLER_ID = @controllerId " +
                    "    ) IS NULL;"; // we add only if there is no record yet;
                insCmd.AddParameter("@cameraId", DbType.Int32).Value = itemKey;
                insCmd.AddParameter("@controllerId", DbType.Int32).Value = controllerId;
                insCmd.AddParameter("@login", DbType.String, 32).Value = credentials.Login;

                // INSERT ... SELECT adds a row for each camera whose MAIN_CAM_ID is this camera
                // and that has no row yet for the controller, so repeated saves add no duplicates.
                // A non-null scalar result is treated as failure and throws before Commit.
                object dependentInclude = insCmd.ExecuteScalar();
                if (dependentInclude != null && !(dependentInclude is DBNull))
                {
                    throw new InvalidOperationException(Resources2.GetCBit_SwTh4());
                }
                // Commit is reached only after the insert count check and the dependent insert
                // have both passed.
                transaction.Commit();
            }
        }
    }
}
