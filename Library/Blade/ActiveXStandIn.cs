using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// There is no COM under Mono. There an ActiveX wrapper takes its control from the managed
	/// stand-in in Stubs.dll whose Guid is the wrapper's CLSID, and hands it its event sink.
	/// </summary>
	public class ActiveXStandIn
	{
		public static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;

		/// <summary>
		/// A stand-in raises its events by calling the sink, which implements the control's event
		/// interface.
		/// </summary>
		public interface IEventSource
		{
			void Advise(object sink);
		}

		/// <summary>
		/// The base of the ActiveX wrappers. On Mono the control has no window of its own (an
		/// AxHost window there hangs a shown form) and answers no mnemonics (Mono's AxHost throws
		/// there, and the form asks every control on each key typed).
		/// </summary>
		public class Wrapper : AxHost
		{
			protected Wrapper(string clsid) : base(clsid)
			{
			}

			protected override void CreateHandle()
			{
				if (!OnMono)
					base.CreateHandle();
			}

			protected override void SetVisibleCore(bool value)
			{
				if (!OnMono)
					base.SetVisibleCore(value);
			}

			protected override void OnHandleCreated(EventArgs e)
			{
				if (!OnMono)
					base.OnHandleCreated(e);
			}

			protected override bool ProcessMnemonic(char charCode)
			{
				return !OnMono && base.ProcessMnemonic(charCode);
			}
		}

		/// <summary>
		/// The stand-in for the control that the wrapper type names in its Clsid attribute.
		/// </summary>
		public static object Create(Type wrapperType)
		{
			AxHost.ClsidAttribute clsid = (AxHost.ClsidAttribute)Attribute.GetCustomAttribute(wrapperType, typeof(AxHost.ClsidAttribute));
			Guid guid = new Guid(clsid.Value);
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Stubs.dll");
			foreach (Type type in Assembly.LoadFrom(file).GetTypes())
			{
				if (type.IsClass && type.GUID == guid)
					return Activator.CreateInstance(type);
			}
			throw new TypeLoadException("No stand-in for " + clsid.Value);
		}
	}
}
