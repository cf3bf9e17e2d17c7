using Ace.Ats;
using SYTELOR.Panel.Connection.Probe;

/// <summary>
/// Probe panel for serial (neighbour) links: the panel is addressed over the serial line and the
/// link stays plain.
/// </summary>
internal sealed class ProbeMemoryPanel : ProbePanel
{
   internal ProbeMemoryPanel ( IProbeSettings settings ) : base ( settings )
   {
   }

   internal override AtsCDCPanel GetAtsPanel ()
   {
      return new AtsCDCPanel ( ClassicAddressingMode.Serial, GetSettings ().Address );
   }
}
