using System;
using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// The block of one operation of the machine, its stack of values and its error, as the machine
	/// passes it to every callback and to every PileDotNet, TabDotNet and ErreurDotNet function.
	/// The marshaller copies the record, so it holds only the handle by which the machine finds the
	/// operation again.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	class CInfoOperationDotNet
	{
		public IntPtr	pOperation;
	}
}
