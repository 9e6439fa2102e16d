using System;
using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// The field or property named by the machine, as a BSTR.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	class CXInfoMembreDotNet
	{
		public IntPtr	Nom;
	}
}
