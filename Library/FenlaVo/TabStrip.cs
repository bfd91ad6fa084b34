/*
 * Callback signatures for collection changes by index and for clearing.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace FenlaVo 
{
	public delegate void CollectionChange(int index, object value);
	public delegate void CollectionClear();
}
