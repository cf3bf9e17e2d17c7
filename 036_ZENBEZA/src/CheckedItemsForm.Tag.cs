using ZalvaRel.Configuration;

/// <summary>
/// CheckedItemsForm's point tag (its fields and constructor are in CheckedItemsForm.cs), written from the form's
/// calls: the setters its constructor calls, the captions of the list's three columns, the free/locked test, the
/// repaint flag and the location, device and point number ApplySelection hands back to the service.
/// </summary>
internal sealed partial class CheckedItemsForm
{
    private sealed partial class CheckedItemTag
    {
        private void SetLocation(ELocation value)
        {
            location = value;
        }

        private void SetDeviceNo(int value)
        {
            deviceNo = value;
        }

        private void SetItemNo(int value)
        {
            itemNo = value;
        }

        private void SetSelectable(bool value)
        {
            isSelectable = value;
        }

        private void SetLabel(string value)
        {
            label = value;
        }

        private void SetStatus(string value)
        {
            status = value;
        }

        /// <summary>A free point (no record assigned at it) can be checked; an assigned one is locked.</summary>
        internal bool IsPointAvailable()
        {
            return isSelectable;
        }

        internal bool IsPointHasChanges()
        {
            return isFlagged;
        }

        internal void SetChangedFlag(bool value)
        {
            isFlagged = value;
        }

        internal string GetPointNumberCaption()
        {
            return itemNo.ToString();
        }

        internal string GetPointStatusCaption()
        {
            return status;
        }

        internal string GetPointNameCaption()
        {
            return label;
        }

        internal ELocation GetLocation()
        {
            return location;
        }

        internal int GetDevNo()
        {
            return deviceNo;
        }

        /// <summary>
        /// The point's number at its device: the service's GetLocationItem is asked by this number (the global
        /// number) and AddRecordsAtLocations stores it as the new record's start global number.
        /// </summary>
        internal int GetPointStatus()
        {
            return itemNo;
        }
    }
}
