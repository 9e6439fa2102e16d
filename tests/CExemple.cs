namespace WL.Tests
{
	/// <summary>
	/// A class of an assembly file that the machine names: one public field and one property of
	/// each kind, static and instance, so that each has index 0.
	/// </summary>
	public class CExemple
	{
		public static int		s_nCompteur;
		public int				nValeur;

		public static string	sNomStatique { get; set; }
		public string			sNom { get; set; }

		public CExemple()
		{
		}

		public CExemple(int nValeur)
		{
			this.nValeur = nValeur;
		}

		public int nAjoute(int n)
		{
			return nValeur += n;
		}
	}
}
