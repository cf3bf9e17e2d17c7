/*
 * Receives one live event as an array of raw field values.
 */
namespace SYTELOR.Utilities
{
	public interface ILiveEventListener
	{
        void SetEventData(object[] data);            
	}
}
