using System;
using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// The method or constructor named by the machine: its name and its .NET parameter types, such
	/// as "System.String,System.Int32", each a BSTR, and its number of parameters.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	class CXInfoMethodeDotNet
	{
		public int		Identifiant;
		public IntPtr	Nom;
		public IntPtr	ParametreNET;
		public int		NbParametre;
	}
}
