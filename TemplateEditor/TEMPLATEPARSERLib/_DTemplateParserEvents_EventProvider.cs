namespace TEMPLATEPARSERLib
{
	using System;
	using TEMPLATEPARSERLib;

	/// <summary>
	/// Handles adding and removing event handlers for _DTemplateParserEvents events.
	/// </summary>
	internal sealed partial class _DTemplateParserEvents_EventProvider : TEMPLATEPARSERLib._DTemplateParserEvents_Event, System.IDisposable
	{
		/// <summary>
		/// Cast from the constructor argument. Only Init uses it, to look up the event connection
		/// point.
		/// </summary>
		private System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// Holds one sink helper per added handler, in the order they were added. It is null until
		/// the first add and is set back to null when the last handler is removed.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		/// <summary>
		/// Null means no connection is open. Each add calls Init when this is null, so the
		/// connection opens on first use and reopens after the last removal closes it.
		/// </summary>
		private System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Initializes a new instance of the <see cref="_DTemplateParserEvents_EventProvider"/> class.
		/// </summary>
		/// <param name="pContainer">A pointer to the connection point container object.</param>
		public _DTemplateParserEvents_EventProvider(object pContainer)
		{
			// Throws InvalidCastException if pContainer does not implement the connection point
			// container interface.
			this.m_ConnectionPointContainer=((System.Runtime.InteropServices.UCOMIConnectionPointContainer)(pContainer));
		}

		/// <summary>
		/// Initializes the internals of the event provider.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.UCOMIConnectionPoint tempConnectionPoint=null;
			// Identifies the event interface whose connection point is requested from the
			// container.
			System.Guid tempEventsGuid = new System.Guid(new byte[] {
            239,
            89,
            136,
            200,
            119,
            205,
            7,
            75,
            169,
            13,
            64,
            85,
            162,
            146,
            32,
            210});
			// A failed lookup surfaces as an exception. Both fields then stay null, so the next
			// add retries Init.
			this.m_ConnectionPointContainer.FindConnectionPoint(ref tempEventsGuid, out tempConnectionPoint);
			this.m_ConnectionPoint=((System.Runtime.InteropServices.UCOMIConnectionPoint)(tempConnectionPoint));
			// Created together with the connection point, so the two fields are null or non-null
			// at the same time.
			this.m_aEventSinkHelpers=new System.Collections.ArrayList();
		}

		/// <summary>
		/// Adds an event handler for WriteElement.
		/// </summary>
		/// <param name="value">The delegate to add as an event handler for the event.</param>
		public void add_WriteElement(_DTemplateParserEvents_WriteElementEventHandler value)
		{
			// Locks on the provider instance so that concurrent add and remove calls cannot
			// interleave changes to the list and the connection.
			System.Threading.Monitor.Enter(this);
			try
			{
				if ((this.m_ConnectionPoint == null))
				{
					// Opens the connection on the first add, or on the first add after the last
					// handler was removed.
					this.Init();
				}
				TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
				tempSinkHelper=new _DTemplateParserEvents_SinkHelper();
				int tempCookie;
				tempCookie=0;
				// Each handler gets its own sink and its own Advise cookie. A delegate added twice
				// is advised twice and must be removed twice.
				this.m_ConnectionPoint.Advise(tempSinkHelper, out tempCookie);
				// Unadvise accepts only this cookie, so it is kept on the helper that stays in the
				// list.
				tempSinkHelper.m_dwCookie=tempCookie;
				tempSinkHelper.m_WriteElementDelegate=value;
				// If Advise throws, the helper is never added and the finally block still releases
				// the lock.
				this.m_aEventSinkHelpers.Add(tempSinkHelper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes an event handler for WriteElement.
		/// </summary>
		/// <param name="value">The delegate to remove as an event handler for the event.</param>
		public void remove_WriteElement(_DTemplateParserEvents_WriteElementEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				int tempCount;
				// Count is taken before any removal. Later, tempCount == 1 means the list held
				// only this helper and is now empty.
				tempCount=((this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count);
				int tempIndex;
				tempIndex=0;
				if ((0 < tempCount))
				{
					do
					{
						TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
						tempSinkHelper=((TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper)(this.m_aEventSinkHelpers[tempIndex]));
						// Delegate Equals matches on target and method, so an equal delegate
						// instance also removes the handler. Helpers for other events have a null
						// field here and are skipped.
						if (((tempSinkHelper.m_WriteElementDelegate != null) 
									&& tempSinkHelper.m_WriteElementDelegate.Equals(value)))
						{
							this.m_aEventSinkHelpers.RemoveAt(tempIndex);
							this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
							// Releasing depends on the list count, not on the event type, so the
							// connection stays open while handlers for any event remain.
							if ((tempCount == 1))
							{
								// With no handlers left, the connection point is released and both
								// fields are nulled so the next add goes through Init again.
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint=null;
								this.m_aEventSinkHelpers=null;
							}
							// Only the first matching helper is removed per call. A delegate that
							// matches none leaves everything unchanged.
							break;
						}
						tempIndex = (tempIndex + 1);
					}
					while ((tempIndex < tempCount));
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Adds an event handler for ValidateShareData.
		/// </summary>
		/// <param name="value">The delegate to add as an event handler for the event.</param>
		public void add_ValidateShareData(_DTemplateParserEvents_ValidateShareDataEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Same lazy opening as add_WriteElement, shared by all events through the same
				// connection point.
				if ((this.m_ConnectionPoint == null))
				{
					this.Init();
				}
				TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
				tempSinkHelper=new _DTemplateParserEvents_SinkHelper();
				int tempCookie;
				tempCookie=0;
				// Each ValidateShareData handler gets its own sink and cookie, as for
				// WriteElement.
				this.m_ConnectionPoint.Advise(tempSinkHelper, out tempCookie);
				tempSinkHelper.m_dwCookie=tempCookie;
				tempSinkHelper.m_ValidateShareDataDelegate=value;
				this.m_aEventSinkHelpers.Add(tempSinkHelper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes an event handler for ValidateShareData.
		/// </summary>
		/// <param name="value">The delegate to remove as an event handler for the event.</param>
		public void remove_ValidateShareData(_DTemplateParserEvents_ValidateShareDataEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				int tempCount;
				tempCount=((this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count);
				int tempIndex;
				tempIndex=0;
				if ((0 < tempCount))
				{
					do
					{
						TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
						tempSinkHelper=((TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper)(this.m_aEventSinkHelpers[tempIndex]));
						// Only helpers created by add_ValidateShareData have this field set, so
						// other events' helpers are skipped.
						if (((tempSinkHelper.m_ValidateShareDataDelegate != null) 
									&& tempSinkHelper.m_ValidateShareDataDelegate.Equals(value)))
						{
							this.m_aEventSinkHelpers.RemoveAt(tempIndex);
							this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
							// The connection is closed only when this was the last helper of any
							// event.
							if ((tempCount == 1))
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint=null;
								this.m_aEventSinkHelpers=null;
							}
							break;
						}
						tempIndex = (tempIndex + 1);
					}
					while ((tempIndex < tempCount));
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Adds an event handler for WriteTemplate.
		/// </summary>
		/// <param name="value">The delegate to add as an event handler for the event.</param>
		public void add_WriteTemplate(_DTemplateParserEvents_WriteTemplateEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Same lazy opening as add_WriteElement.
				if ((this.m_ConnectionPoint == null))
				{
					this.Init();
				}
				TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
				tempSinkHelper=new _DTemplateParserEvents_SinkHelper();
				int tempCookie;
				tempCookie=0;
				// Each WriteTemplate handler gets its own sink and cookie.
				this.m_ConnectionPoint.Advise(tempSinkHelper, out tempCookie);
				tempSinkHelper.m_dwCookie=tempCookie;
				tempSinkHelper.m_WriteTemplateDelegate=value;
				this.m_aEventSinkHelpers.Add(tempSinkHelper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes an event handler for WriteTemplate.
		/// </summary>
		/// <param name="value">The delegate to remove as an event handler for the event.</param>
		public void remove_WriteTemplate(_DTemplateParserEvents_WriteTemplateEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				int tempCount;
				tempCount=((this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count);
				int tempIndex;
				tempIndex=0;
				if ((0 < tempCount))
				{
					do
					{
						TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
						tempSinkHelper=((TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper)(this.m_aEventSinkHelpers[tempIndex]));
						if (((tempSinkHelper.m_WriteTemplateDelegate != null) 
									&& tempSinkHelper.m_WriteTemplateDelegate.Equals(value)))
						{
							this.m_aEventSinkHelpers.RemoveAt(tempIndex);
							this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
							// Closes the shared connection only when no handler of any event
							// remains.
							if ((tempCount == 1))
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint=null;
								this.m_aEventSinkHelpers=null;
							}
							break;
						}
						tempIndex = (tempIndex + 1);
					}
					while ((tempIndex < tempCount));
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Adds an event handler for WriteChild.
		/// </summary>
		/// <param name="value">The delegate to add as an event handler for the event.</param>
		public void add_WriteChild(_DTemplateParserEvents_WriteChildEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Same lazy opening as add_WriteElement.
				if ((this.m_ConnectionPoint == null))
				{
					this.Init();
				}
				TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
				tempSinkHelper=new _DTemplateParserEvents_SinkHelper();
				int tempCookie;
				tempCookie=0;
				// Each WriteChild handler gets its own sink and cookie.
				this.m_ConnectionPoint.Advise(tempSinkHelper, out tempCookie);
				tempSinkHelper.m_dwCookie=tempCookie;
				tempSinkHelper.m_WriteChildDelegate=value;
				this.m_aEventSinkHelpers.Add(tempSinkHelper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes an event handler for WriteChild.
		/// </summary>
		/// <param name="value">The delegate to remove as an event handler for the event.</param>
		public void remove_WriteChild(_DTemplateParserEvents_WriteChildEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				int tempCount;
				tempCount=((this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count);
				int tempIndex;
				tempIndex=0;
				if ((0 < tempCount))
				{
					do
					{
						TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
						tempSinkHelper=((TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper)(this.m_aEventSinkHelpers[tempIndex]));
						if (((tempSinkHelper.m_WriteChildDelegate != null) 
									&& tempSinkHelper.m_WriteChildDelegate.Equals(value)))
						{
							this.m_aEventSinkHelpers.RemoveAt(tempIndex);
							this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
							// Closes the shared connection only when no handler of any event
							// remains.
							if ((tempCount == 1))
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint=null;
								this.m_aEventSinkHelpers=null;
							}
							break;
						}
						tempIndex = (tempIndex + 1);
					}
					while ((tempIndex < tempCount));
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Adds an event handler for WriteParent.
		/// </summary>
		/// <param name="value">The delegate to add as an event handler for the event.</param>
		public void add_WriteParent(_DTemplateParserEvents_WriteParentEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Same lazy opening as add_WriteElement.
				if ((this.m_ConnectionPoint == null))
				{
					this.Init();
				}
				TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
				tempSinkHelper=new _DTemplateParserEvents_SinkHelper();
				int tempCookie;
				tempCookie=0;
				// Each WriteParent handler gets its own sink and cookie.
				this.m_ConnectionPoint.Advise(tempSinkHelper, out tempCookie);
				tempSinkHelper.m_dwCookie=tempCookie;
				tempSinkHelper.m_WriteParentDelegate=value;
				this.m_aEventSinkHelpers.Add(tempSinkHelper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes an event handler for WriteParent.
		/// </summary>
		/// <param name="value">The delegate to remove as an event handler for the event.</param>
		public void remove_WriteParent(_DTemplateParserEvents_WriteParentEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				int tempCount;
				tempCount=((this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count);
				int tempIndex;
				tempIndex=0;
				if ((0 < tempCount))
				{
					do
					{
						TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
						tempSinkHelper=((TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper)(this.m_aEventSinkHelpers[tempIndex]));
						if (((tempSinkHelper.m_WriteParentDelegate != null) 
									&& tempSinkHelper.m_WriteParentDelegate.Equals(value)))
						{
							this.m_aEventSinkHelpers.RemoveAt(tempIndex);
							this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
							// Closes the shared connection only when no handler of any event
							// remains.
							if ((tempCount == 1))
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint=null;
								this.m_aEventSinkHelpers=null;
							}
							break;
						}
						tempIndex = (tempIndex + 1);
					}
					while ((tempIndex < tempCount));
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Adds an event handler for GetSDElement.
		/// </summary>
		/// <param name="value">The delegate to add as an event handler for the event.</param>
		public void add_GetSDElement(_DTemplateParserEvents_GetSDElementEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Same lazy opening as add_WriteElement.
				if ((this.m_ConnectionPoint == null))
				{
					this.Init();
				}
				TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
				tempSinkHelper=new _DTemplateParserEvents_SinkHelper();
				int tempCookie;
				tempCookie=0;
				// Each GetSDElement handler gets its own sink and cookie.
				this.m_ConnectionPoint.Advise(tempSinkHelper, out tempCookie);
				tempSinkHelper.m_dwCookie=tempCookie;
				tempSinkHelper.m_GetSDElementDelegate=value;
				this.m_aEventSinkHelpers.Add(tempSinkHelper);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Removes an event handler for GetSDElement.
		/// </summary>
		/// <param name="value">The delegate to remove as an event handler for the event.</param>
		public void remove_GetSDElement(_DTemplateParserEvents_GetSDElementEventHandler value)
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				int tempCount;
				tempCount=((this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count);
				int tempIndex;
				tempIndex=0;
				if ((0 < tempCount))
				{
					do
					{
						TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper tempSinkHelper;
						tempSinkHelper=((TEMPLATEPARSERLib._DTemplateParserEvents_SinkHelper)(this.m_aEventSinkHelpers[tempIndex]));
						if (((tempSinkHelper.m_GetSDElementDelegate != null) 
									&& tempSinkHelper.m_GetSDElementDelegate.Equals(value)))
						{
							this.m_aEventSinkHelpers.RemoveAt(tempIndex);
							this.m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
							// Closes the shared connection only when no handler of any event
							// remains.
							if ((tempCount == 1))
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
								this.m_ConnectionPoint=null;
								this.m_aEventSinkHelpers=null;
							}
							break;
						}
						tempIndex = (tempIndex + 1);
					}
					while ((tempIndex < tempCount));
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Managed destructor
		/// </summary>
		public void Dispose()
		{
			typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
			System.GC.SuppressFinalize(this);
		}
	}
}
