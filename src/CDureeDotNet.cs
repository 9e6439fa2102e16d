using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// A duration as the machine passes it, in milliseconds.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	class CDureeDotNet
	{
		public long		nMillisecondes;
	}
}
