using System.Threading;
using System.Windows.Forms;

namespace TemplateEditor
{
	/// <summary>
	/// Keeps the Template Editor to one instance with a named mutex, held while the main form runs.
	/// </summary>
	public class SingleApplication
	{
		private static Mutex m_Mutex;

		public static bool IsAlreadyRunning()
		{
			bool wasCreated;
			m_Mutex = new Mutex(true, "TemplateEditorMutex", out wasCreated);
			return !wasCreated;
		}

		public static void Run(Form form)
		{
			Application.Run(form);
			m_Mutex.ReleaseMutex();
		}
	}
}
