/*
 * Declares the command set and contracts used by the camera control code: an enum of requests,
 * progress reports and completions, small state enums, and interfaces for device lookup, state
 * notification, activation and the camera view surface. Subscriptions are exposed as Add/Remove
 * method pairs rather than C# events.
 */
using System;
using System.Drawing;
using ZENBEZA.CommandControl;
using ZENBEZA.CommandControl.PirCam;
using ZENBEZA.Utilities;
using ZENBEZA.Utilities.common;

/// <summary>
///     Результат обработки сообщения.
/// </summary>
enum PirCamCommand {
    /// <summary>Неизвестно.</summary>
    None = 0,

    /// <summary>Включено.</summary>
    Enabled,

    /// <summary>Начать/Перезапустить.</summary>
    Start,

    /// <summary>Получить все ПЭП.</summary>
    GetPEPs,

    /// <summary>Получить список фотоаппаратов.</summary>
    GetCameras,

    /// <summary>Получить изображение с указанной камеры.</summary>
    GetPicture,

    /// <summary>Получить изображение с указанной камеры.</summary>
    GetPictureComplete,

    /// <summary>Сделать фотографию.</summary>
    TakePicture,

    /// <summary>Получить список фотографий с указанной камеры.</summary>
    GetPictureList,

    /// <summary>Получен список фотографий с указанной камеры.</summary>
    GetPictureListCompleted,

    /// <summary>Получить список фотографий с указанной камеры.</summary>
    GetPictureListProgress,

    /// <summary>Получить список фотографий с указанной камеры.</summary>
    GetPictureProgress,

    /// <summary>Отменить операцию</summary>
    CanacelOperation,

    /// <summary>Сделать фотографию и получить её.</summary>
    TakeAndGetPicture,

    /// <summary>Сделать фотографию и получить её.</summary>
    TakeAndGetPictureProgress,

    /// <summary>Запрос состояния ПЭБ</summary>
    GetPebStatus,

    /// <summary>Очистить ЗУ ПЭБ</summary>
    ClearPebMemory,

    /// <summary>Очистить ЗУ ПЭБ</summary>
    ClearPebMemoryProgress,

    /// <summary>Очистить ЗУ ПЭБ</summary>
    ClearPebMemoryComplete,

    /// <summary>Ошибка считывания с ПИРа</summary>
    PirCamError,

    /// <summary>
    /// Members count up from None = 0 without explicit values, so EventArrived is 20 and Stop is
    /// 21; inserting a member earlier renumbers every later one, which matters wherever these
    /// values are stored or sent as integers.
    /// </summary>
    EventArrived,

    Stop
}

/// <summary>
/// Supplies an info provider built over the device collection, the indexes of the devices to act
/// on, and the current operation's column state.
/// </summary>
interface IDeviceOperationSource{IDeviceInfoProvider CreateProvider(ZENBEZADevices devices);int[] GetDeviceIndexes();ColumnState GetCurrentOperation();}
/// <summary>
/// Values are explicit, so reordering members leaves them unchanged.
/// </summary>
enum StatusCategory{None=0,Diagnostics=1,States=2,DeviceAction=3,Version=4}
interface IDeviceInfoProvider{IDeviceInfo GetDeviceInfo(int index);}
/// <summary>
/// Exposes a device's id, name, description and address as methods.
/// </summary>
interface IDeviceInfo{int GetDeviceId();string GetName();string GetDescription();string GetAddress();}
/// <summary>
/// These enums, like StatusCategory, give None the value 0, which is the default of an unset field.
/// </summary>
enum ControlState2{None=0,Refresh=1,Enabled=2}
enum DeviceTestKind{None = 0,SensorTest = 1}
enum ActivationState{None = 0,Enabled = 1,Activate = 2,Deactivate = 3}

/// <summary>
/// Pairs Add/Remove methods for a state-changed handler with calls to start and stop notifying and
/// to refresh.
/// </summary>
interface IStateChangeNotifier {
    void AddStateChanged(EventHandler handler);
    void RemoveStateChanged(EventHandler handler);
    void StartNotifying();
    void StopNotifying();
    void Refresh();
}

/// <summary>
/// Configure takes two addresses and a value to write, Run carries it out, and completed handlers
/// are managed through the Add/Remove pair.
/// </summary>
interface IActivationController {
    void AddCompletedHandler(EventHandler handler);
    void RemoveCompletedHandler(EventHandler handler);
    void Configure(int adrConcDev, int adrInDev, int valueToWrite);
    void Run();
}

/// <summary>
/// Camera view contract that also inherits state-change notification; each user action (selection,
/// opening, picture-list request, picture choice, capture and cancel) has its own Add/Remove pair
/// carrying PirCamViewSelectionEventArgs.
/// </summary>
interface IPirCamViewSurface : IStateChangeNotifier {
    void AddSelectionChanged(EventHandler<PirCamViewSelectionEventArgs> handler);
    void RemoveSelectionChanged(EventHandler<PirCamViewSelectionEventArgs> handler);
    void AddViewOpened(EventHandler<PirCamViewSelectionEventArgs> handler);
    void RemoveViewOpened(EventHandler<PirCamViewSelectionEventArgs> handler);
    void AddPictureListRequested(EventHandler<PirCamViewSelectionEventArgs> handler);
    void RemovePictureListRequested(EventHandler<PirCamViewSelectionEventArgs> handler);
    void AddPictureSelected(EventHandler<PirCamViewSelectionEventArgs> handler);
    void RemovePictureSelected(EventHandler<PirCamViewSelectionEventArgs> handler);
    void AddCaptureRequested(EventHandler<PirCamViewSelectionEventArgs> handler);
    void RemoveCaptureRequested(EventHandler<PirCamViewSelectionEventArgs> handler);
    void AddViewCancelled(EventHandler<PirCamViewSelectionEventArgs> handler);
    void RemoveViewCancelled(EventHandler<PirCamViewSelectionEventArgs> handler);
    /// <summary>
    /// The encoder turns an Image into bytes; ClearImageEncoder takes a delegate of the same type.
    /// </summary>
    void SetImageEncoder(Func<Image, byte[]> encoder);
    void ClearImageEncoder(Func<Image, byte[]> encoder);
    void StartViewing();
    void ShowMessage(int code, string message);
    /// <summary>
    /// Like ShowMessage, but with an extra error number.
    /// </summary>
    void ShowMessageWithCode(int code, string message, int err);
    void SetViewIndex(int index);
    void AddPicture(PictureData data);
    void StopViewing();
    void ShowPicture(Image image, PictureData data);
    void ShowError(Exception exception);
    void AddLiveEvent(LiveEventLogItem item);
    /// <summary>
    /// Hands out the surface's activation controller and display state.
    /// </summary>
    IActivationController GetPlaybackController();
    IDisplayState GetDisplayState();
    void SetEnabled(bool condition);
}

/// <summary>
/// Status text and progress sink with its own enabled-changed subscription pair and a Reset.
/// </summary>
interface IDisplayState {
    void AddEnabledChanged(EventHandler handler);
    void RemoveEnabledChanged(EventHandler handler);
    void SetStatus(string message);
    void SetProgress(int count);
    void Reset();
}
