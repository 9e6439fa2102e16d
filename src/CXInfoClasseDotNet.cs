using System;
using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// The class named by the machine: assembly, namespace and class, each a BSTR.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	class CXInfoClasseDotNet
	{
		public IntPtr	Assemblage;
		public IntPtr	NameSpace;
		public IntPtr	Classe;
	}
}
