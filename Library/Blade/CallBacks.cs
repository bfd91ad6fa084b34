using System;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// Same signature as the ControlEvent nested in BladeWeightDisplayCtrl; the two are separate
	/// types and cannot be assigned to each other.
	/// </summary>
	public delegate void ControlEvent(object sender, ControlEventArgs btnEventArgs);
	public delegate void EnterKeyPressed(object sender,ControlEventArgs cEventArgs );

	
	//Delegate function to be called when weight unit is changed (by default weightcontrol library handles unit changing, if the following
	//call back function is defined, it stops the default behaviour and this function will be called) 
	public delegate void UIWeightUnitChanged (object sender, Blade.WeightControlArgs e);

	//Delegate function to be called when weight value is changed (by default weightcontrol library handles weight value change, if the following
	//call back function is defined, it stops the default behaviour and this function will be called) 
	public delegate void UIWeightValueChanged (object sender, Blade.WeightControlArgs e);
}
