/*
 * A ListView that watches WM_NOTIFY messages and, when a tooltip asks for its text, hit-tests the
 * mouse position and passes the index of the item under the cursor to the OnShowInfoTipText
 * delegate.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Blade
{
    /// <summary>
    /// Summary description for NodesListView.
    /// </summary>
    public class NodesListView : ListView
    {
      public delegate void ShowInfoTipText(NodesListView sender, int Item);
      public ShowInfoTipText OnShowInfoTipText = null;
      [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
      private struct NMHDR
      {
        public IntPtr hwndFrom; 
        public int idFrom; 
        public int code; 
      }
      
      private const int WM_NOTIFY  = 0x4E;
      private const int TTN_FIRST  = -520;
      private const int TTN_NEEDTEXT = (TTN_FIRST-10);

      
      public NodesListView () : base()
      {
        // OnNotifyMessage is only called for controls with this style set, so without it tooltip
        // text requests would never reach NeedText.
        SetStyle(ControlStyles.EnableNotifyMessage, true);
      }
      
      protected override void OnNotifyMessage(Message m) 
      {
        NMHDR nmhdr;
      
        if(m.Msg == WM_NOTIFY) 
        {
          nmhdr = (NMHDR)Marshal.PtrToStructure(m.LParam, typeof(NMHDR));
          switch (nmhdr.code)
          {
            case TTN_NEEDTEXT:
                this.NeedText();
              break;
          }
        }
      }

      
      
      private void NeedText()
      {
        Point rel = MousePosition;
        // MousePosition is in screen coordinates, but GetItemAt expects client coordinates.
        rel = PointToClient(rel);
        ListViewItem item = GetItemAt(rel.X, rel.Y);
        // With no item under the cursor, the delegate is not invoked.
        if (item == null)
            return;
        if(OnShowInfoTipText != null)
            OnShowInfoTipText.Invoke(this, item.Index);
        
      }
    }
}
