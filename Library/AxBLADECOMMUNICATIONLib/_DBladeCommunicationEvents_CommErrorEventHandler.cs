/*
 * Declares the handler signature for the wrapper's CommError event.
 */
namespace AxBLADECOMMUNICATIONLib
{
	public delegate void _DBladeCommunicationEvents_CommErrorEventHandler(object sender, _DBladeCommunicationEvents_CommErrorEvent e);
}
