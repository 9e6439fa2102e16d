using Xunit;

namespace WL.Tests
{
	/// <summary>
	/// The callbacks of the table, each from a script line of the stand-in machine.
	/// </summary>
	public class CTestsMachine
	{
		/// <summary>
		/// An assembly file, namespace and class joined by "|", as the machine names a class.
		/// </summary>
		private static readonly string	sEXEMPLE	= CExecution.sASSEMBLAGE + "|WL.Tests|CExemple";

		/// <summary>
		/// Each output line is the callback name, "=", its result, what is left in the slots, and
		/// after "!" the error reported. Pow has one two-parameter overload, so STR:2 becomes R8.
		/// ToUpper is an instance method and unseen statically. Parse shows the inner exception's
		/// message.
		/// </summary>
		[Theory]
		[InlineData("AppelStatique mscorlib|System|Math Max I4:3 I4:7", "AppelStatique = 1 I4:7")]
		[InlineData("AppelStatique mscorlib|System|Math Max(System.Int64,System.Int64) STR:5 I4:9", "AppelStatique = 1 I8:9")]
		[InlineData("AppelStatique mscorlib|System|Math Pow STR:2 I4:10", "AppelStatique = 1 R8:1024")]
		[InlineData("AppelStatique mscorlib|System|GC Collect", "AppelStatique = 1")]
		[InlineData("AppelStatique mscorlib|System|Math Max I4:3 STR:x", "AppelStatique = 0 I4:3 ! MethodeInconnue: System.Math.Max(System.Int32,System.String)")]
		[InlineData("AppelStatique mscorlib|System|String ToUpper", "AppelStatique = 0 ! MethodeInconnue: System.String.ToUpper()")]
		[InlineData("AppelStatique mscorlib|System|Math Abs(System.Int32) STR:abc", "AppelStatique = 0 STR:abc ! ConversionDepuisWL: I4 -> System.Int32")]
		[InlineData("AppelStatique mscorlib|System|Int32 Parse STR:abc", "AppelStatique = 0 STR:abc ! Exception: Input string was not in a correct format.")]
		[InlineData("AppelStatique mscorlib|System|Rien Max", "AppelStatique = 0 ! TypeInconnu: mscorlib|System|Rien")]
		public void AppelStatique_ChoisitLaMethodeEtRendSonResultat(string sLigne, string sAttendu)
		{
			Assert.Equal(new[] { sAttendu }, CExecution.tabExecute(sLigne));
		}

		/// <summary>
		/// STR:6 is converted to the Int32 field. Index 1 fails because the class has one static
		/// field.
		/// </summary>
		[Fact]
		public void MembresStatiques_ParIndiceEtParNom()
		{
			Assert.Equal(new[] {
				"SetMembreStatiqueNom = 1 I4:5",
				"SetMembreStatique = 1 I4:6",
				"GetMembreStatiqueNom = 1 I4:6",
				"GetMembreStatique = 0 ! AccesMembre: 1",
				"GetMembreStatiqueNom = 0 ! LectureMembrePropriete: WL.Tests.CExemple.rien",
				"SetMembreStatiqueNom = 0 I4:1 ! EcritureMembrePropriete: WL.Tests.CExemple.rien",
			}, CExecution.tabExecute(
				"SetMembreStatiqueNom " + sEXEMPLE + " s_nCompteur I4:5",
				"SetMembreStatique " + sEXEMPLE + " 0 STR:6",
				"GetMembreStatiqueNom " + sEXEMPLE + " s_nCompteur",
				"GetMembreStatique " + sEXEMPLE + " 1",
				"GetMembreStatiqueNom " + sEXEMPLE + " rien",
				"SetMembreStatiqueNom " + sEXEMPLE + " rien I4:1"));
		}

		/// <summary>
		/// I4:12 is stored as the string "12". s_nCompteur is a field, so reading it as a property
		/// fails.
		/// </summary>
		[Fact]
		public void ProprietesStatiques_ParIndiceEtParNom()
		{
			Assert.Equal(new[] {
				"SetProprieteStatique = 1 STR:abc",
				"GetProprieteStatiqueNom = 1 STR:abc",
				"SetProprieteStatiqueNom = 1 STR:12",
				"GetProprieteStatique = 1 STR:12",
				"SetProprieteStatique = 0 STR:x ! AccesPropriete: -1",
				"GetProprieteStatiqueNom = 0 ! LectureMembrePropriete: WL.Tests.CExemple.s_nCompteur",
			}, CExecution.tabExecute(
				"SetProprieteStatique " + sEXEMPLE + " 0 STR:abc",
				"GetProprieteStatiqueNom " + sEXEMPLE + " sNomStatique",
				"SetProprieteStatiqueNom " + sEXEMPLE + " sNomStatique I4:12",
				"GetProprieteStatique " + sEXEMPLE + " 0",
				"SetProprieteStatique " + sEXEMPLE + " -1 STR:x",
				"GetProprieteStatiqueNom " + sEXEMPLE + " s_nCompteur"));
		}

		/// <summary>
		/// Index 1 relies on the runtime listing the parameterless constructor first. Append
		/// returns the StringBuilder itself, so it comes back as a third handle.
		/// </summary>
		[Fact]
		public void AlloueObjet_ParIndiceOuParSignatureDuConstructeur()
		{
			Assert.Equal(new[] {
				"AlloueObjet = $1 I4:5",
				"AppelInstance = 1 I4:7",
				"AlloueObjetNom = $2 STR:ab",
				"AppelInstance = 1 OBJET_NET:$3",
				"AppelInstance = 1 STR:abc",
				"AlloueObjet = $0 ! Allocation: WL.Tests.CExemple",
				"AlloueObjetNom = $0 R8:1 ! Allocation: System.Text.StringBuilder",
				"AlloueObjet = $0 STR:x ! ConversionDepuisWL: I4 -> System.Int32",
			}, CExecution.tabExecute(
				"AlloueObjet " + sEXEMPLE + " 1 I4:5",
				"AppelInstance $1 nAjoute I4:2",
				"AlloueObjetNom mscorlib|System.Text|StringBuilder .ctor(System.String) STR:ab",
				"AppelInstance $2 Append(System.Char) CAR:c",
				"AppelInstance $2 ToString",
				"AlloueObjet " + sEXEMPLE + " 2",
				"AlloueObjetNom mscorlib|System.Text|StringBuilder .ctor R8:1",
				"AlloueObjet " + sEXEMPLE + " 1 STR:x"));
		}

		/// <summary>
		/// By name, field access doesn't see properties and property access doesn't see fields. The
		/// mixed callbacks find both.
		/// </summary>
		[Fact]
		public void MembresEtProprietesDInstance_ParIndiceEtParNom()
		{
			Assert.Equal(new[] {
				"AlloueObjet = $1",
				"SetMembreInstance = 1 I4:3",
				"GetMembreInstanceNom = 1 I4:3",
				"SetMembreInstanceNom = 1 I4:4",
				"GetMembreInstance = 1 I4:4",
				"SetProprieteInstance = 1 STR:a",
				"GetProprieteInstanceNom = 1 STR:a",
				"SetProprieteInstanceNom = 1 STR:b",
				"GetProprieteInstance = 1 STR:b",
				"SetMembreProprieteInstance = 1 I4:8",
				"SetMembreProprieteInstance = 1 STR:c",
				"GetMembreProprieteInstance = 1 I4:8",
				"GetMembreProprieteInstance = 1 STR:c",
				"GetMembreInstance = 0 ! AccesMembre: 1",
				"GetProprieteInstance = 0 ! AccesPropriete: 1",
				"GetMembreInstanceNom = 0 ! LectureMembrePropriete: WL.Tests.CExemple.sNom",
				"SetProprieteInstanceNom = 0 I4:1 ! EcritureMembrePropriete: WL.Tests.CExemple.nValeur",
				"GetMembreProprieteInstance = 0 ! LectureMembrePropriete: WL.Tests.CExemple.rien",
				"SetMembreProprieteInstance = 0 I4:1 ! EcritureMembrePropriete: WL.Tests.CExemple.rien",
			}, CExecution.tabExecute(
				"AlloueObjet " + sEXEMPLE + " 0",
				"SetMembreInstance $1 0 I4:3",
				"GetMembreInstanceNom $1 nValeur",
				"SetMembreInstanceNom $1 nValeur I4:4",
				"GetMembreInstance $1 0",
				"SetProprieteInstance $1 0 STR:a",
				"GetProprieteInstanceNom $1 sNom",
				"SetProprieteInstanceNom $1 sNom STR:b",
				"GetProprieteInstance $1 0",
				"SetMembreProprieteInstance $1 nValeur I4:8",
				"SetMembreProprieteInstance $1 sNom STR:c",
				"GetMembreProprieteInstance $1 nValeur",
				"GetMembreProprieteInstance $1 sNom",
				"GetMembreInstance $1 1",
				"GetProprieteInstance $1 1",
				"GetMembreInstanceNom $1 sNom",
				"SetProprieteInstanceNom $1 nValeur I4:1",
				"GetMembreProprieteInstance $1 rien",
				"SetMembreProprieteInstance $1 rien I4:1"));
		}

		/// <summary>
		/// The copy compares equal to its source and two DateTime values built alike compare equal,
		/// but two Objects do not. After LibereObjet, $1 fails while its copy still works.
		/// </summary>
		[Fact]
		public void LibereCopieEtCompare()
		{
			Assert.Equal(new[] {
				"AlloueObjet = $1",
				"CopieObjet = $2",
				"AlloueObjet = $3",
				"CompareInstance = 1",
				"CompareInstance = 0",
				"AlloueObjetNom = $4 I8:0",
				"AlloueObjetNom = $5 I8:0",
				"CompareInstance = 1",
				"LibereObjet = 1",
				"AppelInstance = 0 ! InstancePasAlloue: System.Object",
				"GetMembreInstance = 0 ! InstancePasAlloue: System.Object",
				"AppelInstance = 1 STR:System.Object",
			}, CExecution.tabExecute(
				"AlloueObjet mscorlib|System|Object 0",
				"CopieObjet $1",
				"AlloueObjet mscorlib|System|Object 0",
				"CompareInstance $1 $2",
				"CompareInstance $1 $3",
				"AlloueObjetNom mscorlib|System|DateTime .ctor I8:0",
				"AlloueObjetNom mscorlib|System|DateTime .ctor I8:0",
				"CompareInstance $4 $5",
				"LibereObjet $1",
				"AppelInstance $1 ToString",
				"GetMembreInstance $1 0",
				"AppelInstance $2 ToString"));
		}
	}
}
