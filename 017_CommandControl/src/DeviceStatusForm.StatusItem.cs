sealed partial class DeviceStatusForm
{
    private sealed partial class StatusItem
    {
        public string GetId() => this.id;

        private void SetId(string value) => this.id = value;

        public bool GetDefault() => this.defaultChecked;

        private void SetDefault(bool value) => this.defaultChecked = value;
    }
}
