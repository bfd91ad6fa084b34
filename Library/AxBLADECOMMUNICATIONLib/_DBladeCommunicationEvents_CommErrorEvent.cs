/*
 * Holds the integer error code handed to CommError subscribers.
 */
using BLADECOMMUNICATIONLib;

namespace AxBLADECOMMUNICATIONLib
{
	public class _DBladeCommunicationEvents_CommErrorEvent
	{
		public int nErrorCode;

		public _DBladeCommunicationEvents_CommErrorEvent(int nErrorCode)
		{
			this.nErrorCode = nErrorCode;
		}
	}
}
