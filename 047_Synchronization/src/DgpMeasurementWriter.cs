/*
 * Saves measurement data from a device message. When a data message arrives, SaveMeasurement
 * builds one database command, fills it with an identifier and six fields read from the message,
 * and runs it. Acknowledgement messages are accepted but ignored. Command creation, parameter
 * lookup and value extraction come from the DeviceDataTask base class, which also receives the
 * success and error callbacks unchanged.
 */
using System;
using System.Data;
using Ace;
using Ace.Ats;

/// <summary>
/// 受信した計測データをデータベースに保存するクラス。
/// </summary>
internal sealed class DgpMeasurementWriter : DeviceDataTask
{
    /// <summary>
    /// <see cref="DgpMeasurementWriter"/> を初期化する。
    /// </summary>
    /// <param name="context">デバイスコンテキスト。</param>
    /// <param name="device">ATS デバイス。</param>
    /// <param name="onSuccess">処理成功時に呼ばれるコールバック。</param>
    /// <param name="onError">処理失敗時に呼ばれるコールバック。</param>
    internal DgpMeasurementWriter(DeviceContext context, AtsDgpDevice device, Action onSuccess, Action onError)
        : base(context, device, ResourceLookup.GetString(42276086), onSuccess, onError)
    {
    }

    /// <summary>
    /// ACK受信時の処理。
    /// </summary>
    /// <param name="message">受信メッセージ。</param>
    protected internal override void HandleAcknowledgement(IMessage message)
    {
    }

    /// <summary>
    /// DAT受信時の処理。
    /// </summary>
    /// <param name="message">受信メッセージ。</param>
    protected internal override void SaveMeasurement(IMessage message)
    {
        // The using block disposes the command after the statement has run, even if execution
        // throws.
        using (IDbCommand command = this.CreateCommand())
        {
            // The statement text and every parameter and field name are looked up from the
            // resource table by numeric key.
            command.CommandText = ResourceLookup.GetString(42276058);

            // The identifier comes from GetUuid, not from the message.
            this.Parameter(command, ResourceLookup.GetString(42278198)).Value = this.GetUuid(); // uuid
            this.Parameter(command, ResourceLookup.GetString(42295848)).Value = this.GetValue<int>(message, ResourceLookup.GetString(42278398), 0);
            this.Parameter(command, ResourceLookup.GetString(42276148)).Value = this.GetValue(message, ResourceLookup.GetString(42278363), 0);
            this.Parameter(command, ResourceLookup.GetString(42276106)).Value = this.GetValue<int>(message, ResourceLookup.GetString(42278293), 0);
            this.Parameter(command, ResourceLookup.GetString(42276127)).Value = this.GetValue<int>(message, ResourceLookup.GetString(42275440), 0);
            this.Parameter(command, ResourceLookup.GetString(42276115)).Value = this.GetValue<int>(message, ResourceLookup.GetString(42278326), 0);
            this.Parameter(command, ResourceLookup.GetString(42276327)).Value = this.GetValue<int>(message, ResourceLookup.GetString(42275371), 0);

            // No result is read, because the statement is run only for its effect.
            command.ExecuteNonQuery();
        }
    }
}
