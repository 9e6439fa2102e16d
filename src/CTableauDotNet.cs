using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// The description of one of the machine's arrays: the type code of its elements and their
	/// count.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	class CTableauDotNet
	{
		public int		nTypeElement;
		public int		nNbElement;
	}
}
