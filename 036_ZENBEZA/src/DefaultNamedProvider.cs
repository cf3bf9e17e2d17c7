/// <summary>
/// Device selector editor with its own device query format.
/// </summary>
internal sealed class DefaultNamedProvider : DeviceSelectorEditor2
{
   /// <summary>
   /// Initializes an instance of the <see cref="DefaultNamedProvider"/> class.
   /// </summary>
   public DefaultNamedProvider() : base()
   {
   }

   /// <inheritdoc />
   protected override string GetDeviceQueryFormat()
   {
      return "Time DST";
   }
}
