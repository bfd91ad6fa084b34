/*
 * Bridges COM connection-point events from the object passed to the constructor to .NET delegates
 * for the CommError and OnComm events. Each add call finds the connection point on first use,
 * creates a sink helper, advises it to get a cookie, stores the delegate in that helper and keeps
 * the helper in a list. Each remove call finds the first helper holding an equal delegate and
 * unadvises its cookie. When that was the last helper, it releases the connection point and resets
 * the state so the next add starts over. Every add and remove locks on the instance.
 */
using System;
using System.Runtime.InteropServices;

namespace BLADECOMMUNICATIONLib
{
	internal sealed class _DBladeCommunicationEvents_EventProvider : _DBladeCommunicationEvents_Event, System.IDisposable
	{
		/// <summary>
		/// Set once by the constructor; Init asks it for the event connection point.
		/// </summary>
		private UCOMIConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// One helper per advised delegate; null before the first add and after the last helper is
		/// removed.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		private UCOMIConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			UCOMIConnectionPoint tmp;
			// GUID passed by reference to FindConnectionPoint to choose which connection point to
			// return.
			System.Guid tmp2 = new System.Guid(new byte[] { 140, 139, 118, 122, 82, 48, 9, 72, 152, 191, 207, 247, 23, 21, 51, 50 });
			m_ConnectionPointContainer.FindConnectionPoint(ref tmp2, out tmp);
			m_ConnectionPoint = (UCOMIConnectionPoint)tmp;
			// A new list each time Init runs, so each setup after a full teardown starts with no
			// helpers.
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		public void add_CommError(_DBladeCommunicationEvents_CommErrorEventHandler __delegate)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Null on first use or after the last handler was removed, so the connection point
				// is looked up again.
				if (m_ConnectionPoint == null)
					Init();
				_DBladeCommunicationEvents_SinkHelper tmp = new _DBladeCommunicationEvents_SinkHelper();
				int dwCookie;
				// Advise gives the sink to the COM source and returns the cookie that Unadvise
				// needs later.
				m_ConnectionPoint.Advise(tmp, out dwCookie);
				tmp.m_dwCookie = dwCookie;
				tmp.m_CommErrorDelegate = __delegate;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		public void remove_CommError(_DBladeCommunicationEvents_CommErrorEventHandler __delegate)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// The count is taken before any removal, and a null list skips the loop.
				int tmp = (m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count;
				for (int i = 0; i < tmp; ++i)
				{
					_DBladeCommunicationEvents_SinkHelper tmp2 = (_DBladeCommunicationEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (tmp2.m_CommErrorDelegate != null && tmp2.m_CommErrorDelegate.Equals(__delegate))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
						// tmp is the count before removal. With two helpers the loop stops here;
						// with one, the list is now empty, so it falls through to release the
						// connection point.
						if (tmp > 1)
							break;
						Marshal.ReleaseComObject((object)m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
						break;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		public void add_OnComm(_DBladeCommunicationEvents_OnCommEventHandler __delegate)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
					Init();
				_DBladeCommunicationEvents_SinkHelper tmp = new _DBladeCommunicationEvents_SinkHelper();
				int dwCookie;
				m_ConnectionPoint.Advise(tmp, out dwCookie);
				tmp.m_dwCookie = dwCookie;
				tmp.m_OnCommDelegate = __delegate;
				m_aEventSinkHelpers.Add(tmp);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		public void remove_OnComm(_DBladeCommunicationEvents_OnCommEventHandler __delegate)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Same teardown rule as remove_CommError; only the first equal delegate is
				// removed.
				int tmp = (m_aEventSinkHelpers == null) ? 0 : m_aEventSinkHelpers.Count;
				for (int i = 0; i < tmp; ++i)
				{
					_DBladeCommunicationEvents_SinkHelper tmp2 = (_DBladeCommunicationEvents_SinkHelper)m_aEventSinkHelpers[i];
					if (tmp2.m_OnCommDelegate != null && tmp2.m_OnCommDelegate.Equals(__delegate))
					{
						m_aEventSinkHelpers.RemoveAt(i);
						m_ConnectionPoint.Unadvise(tmp2.m_dwCookie);
						if (tmp > 1)
							break;
						Marshal.ReleaseComObject((object)m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
						break;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		// The interface's events, through the add_/remove_ methods above.
		event _DBladeCommunicationEvents_CommErrorEventHandler _DBladeCommunicationEvents_Event.CommError
		{
			add { add_CommError(value); }
			remove { remove_CommError(value); }
		}

		event _DBladeCommunicationEvents_OnCommEventHandler _DBladeCommunicationEvents_Event.OnComm
		{
			add { add_OnComm(value); }
			remove { remove_OnComm(value); }
		}

		public _DBladeCommunicationEvents_EventProvider(object ContainerObject)
		{
			// The cast throws if the object lacks the container interface; nothing is advised
			// until the first add.
			m_ConnectionPointContainer = (UCOMIConnectionPointContainer)ContainerObject;
		}

		public void Dispose()
		{
			// Sinks that are still advised stay connected; only removing each handler unadvises
			// them and releases the connection point.
			System.GC.SuppressFinalize(this);
		}
	}
}
