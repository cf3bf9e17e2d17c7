/// <summary>
/// Device selector editor created with a start value and its own device query format.
/// </summary>
internal sealed class ParameterizedNamedProvider : DeviceSelectorEditor2
{
   /// <summary>
   /// Initializes an instance of the <see cref="ParameterizedNamedProvider"/> class.
   /// </summary>
   public ParameterizedNamedProvider() : base("0")
   {
   }

   /// <inheritdoc />
   protected override string GetDeviceQueryFormat()
   {
      return StringTable.GetString2(908978033);
   }
}
