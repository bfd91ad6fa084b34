using System.Runtime.InteropServices;

namespace BLADECOMMUNICATIONLib
{
    /// <summary>
    /// The control's default interface with its events, as BladeCommunicationClass implements it.
    /// </summary>
    [ComImport]
    [Guid("E53C595C-587B-46AE-A3D9-E34F01D2201D")]
    [CoClass(typeof(BladeCommunicationClass))]
    public interface BladeCommunication : _DBladeCommunication, _DBladeCommunicationEvents_Event
    {
    }

    /// <summary>
    /// The events of _DBladeCommunicationEvents as .NET events; _DBladeCommunicationEvents_EventProvider
    /// connects them to the control's connection point.
    /// </summary>
    [ComEventInterface(typeof(_DBladeCommunicationEvents), typeof(_DBladeCommunicationEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _DBladeCommunicationEvents_Event
    {
        event _DBladeCommunicationEvents_OnCommEventHandler OnComm;
        event _DBladeCommunicationEvents_CommErrorEventHandler CommError;
    }
}
