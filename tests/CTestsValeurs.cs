using Xunit;

namespace WL.Tests
{
	/// <summary>
	/// Values of the machine's stack as .NET reads and writes them, and the machine's procedures
	/// called back through CAccesVM.
	/// </summary>
	public class CTestsValeurs
	{
		/// <summary>
		/// Each value goes to .NET as a System.Object (AddParam), and back to the machine as
		/// ExecuteDelegate chooses by its runtime type.
		/// </summary>
		[Fact]
		public void ExecuteDelegate_RendChaqueTypeDeLaPile()
		{
			string[]	tabValeurs	= { "BOOL:1", "UI1:255", "UI2:65535", "UI4:4294967295", "UI8:18446744073709551615", "I1:-128", "I2:-32768", "I4:-2147483648", "I8:-9223372036854775808", "R4:1.5", "R8:-2.25", "DECIMAL:-79228162514264337593543950.335", "UIX:12345", "STR:été", "CAR:ç", "DATETIME:2026-12-13T10:20:30.456", "DUREE:90061001" };
			// Four lines besides the values: the lookup, PrepareAddParams, the object parameter
			// and ExecuteDelegate.
			string[]	tabLignes	= new string[tabValeurs.Length + 4];

			tabLignes[0] = "GetMembreStatiqueNom WL|WL|CAccesVM s_clAccesVM";
			tabLignes[1] = "AppelInstance $1 PrepareAddParams I4:" + (tabValeurs.Length + 1);
			for (int i = 0; i < tabValeurs.Length; i++)
				tabLignes[i + 2] = "AppelInstance $1 AddParam " + tabValeurs[i];
			tabLignes[tabValeurs.Length + 2] = "AppelInstance $1 AddParam OBJET_NET:$1";
			tabLignes[tabValeurs.Length + 3] = "AppelInstance $1 ExecuteDelegate UIX:7 UIX:8";

			string[]	tabSortie	= CExecution.tabExecute(tabLignes);

			// The delegate line comes second to last. The object sent as $1 comes back under a new
			// handle, $2.
			Assert.Equal("AppelDelegueDotNet 7 8 " + string.Join(" ", tabValeurs) + " OBJET_NET:$2", tabSortie[tabSortie.Length - 2]);
			Assert.Equal("AppelInstance = 1 OBJET_NET:$0", tabSortie[tabSortie.Length - 1]);
		}

		/// <summary>
		/// Both calls close their operation: else the machine's last line counts those left open.
		/// </summary>
		[Fact]
		public void ExecuteDelegate_ErreurDeLaMachineEtEvenement()
		{
			Assert.Equal(new[] {
				"GetMembreStatiqueNom = 1 OBJET_NET:$1",
				"AppelInstance = 0 UIX:7 ! Exception: AppelDelegueDotNet: no procedure",
				"GetMembreStatiqueNom = 1 OBJET_NET:$2",
				"AppelDelegueDotNet 1 2 OBJET_NET:$3 OBJET_NET:$4",
				"AppelInstance = 1 UIX:1",
			}, CExecution.tabExecute(
				"GetMembreStatiqueNom WL|WL|CAccesVM s_clAccesVM",
				"AppelInstance $1 ExecuteDelegate UIX:7 UIX:0",
				"GetMembreStatiqueNom mscorlib|System|EventArgs Empty",
				"AppelInstance $1 ExecuteDelegateEvents UIX:1 UIX:2 OBJET_NET:$1 OBJET_NET:$2"));
		}

		/// <summary>
		/// Arguments follow the chosen overload: ARR:I4 becomes String[] or Object[], and BOOL:1
		/// concatenates as "True".
		/// </summary>
		[Theory]
		[InlineData("AppelStatique mscorlib|System|String Concat(System.String[]) ARR:I4:1,2", "AppelStatique = 1 STR:12")]
		[InlineData("AppelStatique mscorlib|System|String Join(System.String,System.Object[]) STR:- ARR:I4:1,2", "AppelStatique = 1 STR:1-2")]
		[InlineData("AppelStatique mscorlib|System|Convert FromBase64String STR:AQID", "AppelStatique = 1 ARR:UI1:1,2,3")]
		[InlineData("AppelStatique mscorlib|System|String Concat(System.Object,System.Object) I4:2 BOOL:1", "AppelStatique = 1 STR:2True")]
		[InlineData("GetMembreStatiqueNom mscorlib|System|String Empty", "GetMembreStatiqueNom = 1 STR:")]
		public void Valeurs_ConvertiesSelonLeTypeVoulu(string sLigne, string sAttendu)
		{
			Assert.Equal(new[] { sAttendu }, CExecution.tabExecute(sLigne));
		}

		[Fact]
		public void Tableau_SansTableauxDeTableaux()
		{
			// GetType succeeds, but an array of Int32[] has no ARR form, so the second call
			// returns 0 and keeps handle $1.
			Assert.Equal(new[] {
				"AppelStatique = 1 OBJET_NET:$1",
				"AppelStatique = 0 OBJET_NET:$1 ! ConversionVersWL: System.Int32[][] -> ARR",
			}, CExecution.tabExecute(
				"AppelStatique mscorlib|System|Type GetType STR:System.Int32[]",
				"AppelStatique mscorlib|System|Array CreateInstance(System.Type,System.Int32) OBJET_NET:$1 I4:2"));
		}

		[Fact]
		public void Assemblage_ChargeParLaFinDuChemin()
		{
			// An unknown file yields TypeInconnu and handle $0. WL.Tests.dll resolves even under
			// another directory.
			Assert.Equal(new[] {
				"AlloueObjet = $0 ! TypeInconnu: C:\\Appli\\Rien.dll|WL.Tests|CExemple",
				"AlloueObjet = $1 I4:3",
				"GetMembreInstance = 1 I4:3",
			}, CExecution.tabExecute(
				"AlloueObjet C:\\Appli\\Rien.dll|WL.Tests|CExemple 0",
				"AlloueObjet C:\\Appli\\WL.Tests.dll|WL.Tests|CExemple 1 I4:3",
				"GetMembreInstance $1 0"));
		}

		[Fact]
		public void ParamList_GrandPourPlusDeVingtParametres()
		{
			CParamList	clListe	= new CParamList();

			// Twenty-five exceeds twenty, so the larger list is required.
			clListe.PrepareAddParams(25);
			for (int i = 0; i < 25; i++)
				clListe.AddParam(i);
			Assert.Equal(25, clListe.nGetParamNbr());
			// The last index must still hold its own value.
			Assert.Equal(24, clListe.GetParam(24));
		}
	}
}
