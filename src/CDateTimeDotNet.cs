using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// A date and time as the machine passes it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	class CDateTimeDotNet
	{
		public int		nAnnee;
		public int		nMois;
		public int		nJour;
		public int		nHeure;
		public int		nMinute;
		public int		nSeconde;
		public int		nMilliseconde;
	}
}
