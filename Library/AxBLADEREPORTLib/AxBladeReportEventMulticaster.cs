namespace AxBLADEREPORTLib
{
    /// <summary>
    /// The event sink AxBladeReport connects to the control. _DBladeReportEvents declares no
    /// events, so there is nothing to forward.
    /// </summary>
    public class AxBladeReportEventMulticaster : BLADEREPORTLib._DBladeReportEvents
    {
        private AxBladeReport parent;

        public AxBladeReportEventMulticaster(AxBladeReport parent)
        {
            this.parent = parent;
        }
    }
}
