using System;
using System.Runtime.InteropServices;

namespace WL
{
	class CAccesVM
	{
		/// <summary>
		/// Every entry point below binds to this one native library by name; renaming it or
		/// changing its location breaks all of them at first call.
		/// </summary>
		private const string sNOM_VM = "WP120VM.DLL";


		/// <summary>
		/// All imports use the Cdecl convention and Unicode strings; the native exports must match
		/// both, or the stack is left unbalanced after the call.
		/// </summary>
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int ConvertitPileDotNet(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, int nTypeWL);



		/// <summary>
		/// Array handles returned here are opaque native pointers; they are only ever handed back
		/// to the TabDotNet functions and never dereferenced in managed code.
		/// </summary>
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr TabDotNet_GetTab(CInfoOperationDotNet clInfoOperationDotNet, CTableauDotNet clInfoTableau);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void TabDotNet_GetInfo(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, CTableauDotNet clInfoTableau);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr PileDotNet_GetARR(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetARR(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, IntPtr pTableau);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_GetBOOL(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetBOOL(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, [MarshalAs(UnmanagedType.I1)]bool bValeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_GetBOOL(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetBOOL(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, [MarshalAs(UnmanagedType.I1)]bool bValeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern byte PileDotNet_GetUI1(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetUI1(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, byte Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern byte TabDotNet_GetUI1(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetUI1(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, byte Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern UInt16 PileDotNet_GetUI2(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetUI2(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, UInt16 Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern UInt16 TabDotNet_GetUI2(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetUI2(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, UInt16 Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern UInt32 PileDotNet_GetUI4(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetUI4(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, UInt32 Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern UInt32 TabDotNet_GetUI4(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetUI4(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, UInt32 Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr PileDotNet_GetUI8(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetUI8(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr TabDotNet_GetUI8(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetUI8(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern sbyte PileDotNet_GetI1(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetI1(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, sbyte Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern sbyte TabDotNet_GetI1(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetI1(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, sbyte Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern Int16 PileDotNet_GetI2(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetI2(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, Int16 Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern Int16 TabDotNet_GetI2(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetI2(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, Int16 Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern Int32 PileDotNet_GetI4(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetI4(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, Int32 Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern Int32 TabDotNet_GetI4(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetI4(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, Int32 Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr PileDotNet_GetI8(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetI8(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr TabDotNet_GetI8(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetI8(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr PileDotNet_GetR4(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetR4(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr TabDotNet_GetR4(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetR4(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr PileDotNet_GetR8(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetR8(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr TabDotNet_GetR8(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetR8(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr PileDotNet_GetDECIMAL(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetDECIMAL(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr TabDotNet_GetDECIMAL(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetDECIMAL(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr PileDotNet_GetUIX(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetUIX(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr TabDotNet_GetUIX(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetUIX(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, IntPtr Valeur);
		/// <summary>
		/// The string getters return a native pointer, not a managed string; turning it into a
		/// string is up to the caller.
		/// </summary>
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr PileDotNet_GetSTR(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetSTR(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr TabDotNet_GetSTR(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetSTR(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, IntPtr Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_GetCAR(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetCAR(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, int Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_GetCAR(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetCAR(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, int Valeur);
		/// <summary>
		/// Date, time and duration getters return nothing; they fill the object passed in, so the
		/// caller must supply an allocated instance.
		/// </summary>
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void PileDotNet_GetDATETIME(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, CDateTimeDotNet clDateTime);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetDATETIME(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, CDateTimeDotNet Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void TabDotNet_GetDATETIME(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, CDateTimeDotNet clDateTime);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetDATETIME(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, CDateTimeDotNet Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void PileDotNet_GetDUREE(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, CDureeDotNet clDuree);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetDUREE(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, CDureeDotNet Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void TabDotNet_GetDUREE(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, CDureeDotNet clDuree);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetDUREE(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, CDureeDotNet Valeur);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr PileDotNet_GetOBJET_NET(CInfoOperationDotNet clInfoOperationDotNet, int nIndice);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int PileDotNet_SetOBJET_NET(CInfoOperationDotNet clInfoOperationDotNet, int nIndice, IntPtr pInstance);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr TabDotNet_GetOBJET_NET(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int TabDotNet_SetOBJET_NET(CInfoOperationDotNet clInfoOperationDotNet, IntPtr pTableau, int AccesTableauWL, IntPtr pInstance);

		
			
		/// <summary>
		/// The ErreurDotNet functions record an error on the given operation object and return
		/// nothing; names and messages are passed as native string pointers.
		/// </summary>
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_TypeInconnu(CInfoOperationDotNet clInfoOperationDotNet, CXInfoClasseDotNet clInfoClasse);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_Allocation(CInfoOperationDotNet clInfoOperationDotNet, IntPtr NomType);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_InstancePasAlloue(CInfoOperationDotNet clInfoOperationDotNet, IntPtr NomType);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_LectureMembrePropriete(CInfoOperationDotNet clInfoOperationDotNet, IntPtr NomType, IntPtr NomMembrePropriete);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_EcritureMembrePropriete(CInfoOperationDotNet clInfoOperationDotNet, IntPtr NomType, IntPtr NomMembrePropriete);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_Exception(CInfoOperationDotNet clInfoOperationDotNet, IntPtr TexteException);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_MethodeInconnue(CInfoOperationDotNet clInfoOperationDotNet, IntPtr NomType, CXInfoMethodeDotNet clMethode);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_ConversionVersWL(CInfoOperationDotNet clInfoOperationDotNet, IntPtr NomTypeDotNet, int nTypeWL);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_ConversionDepuisWL(CInfoOperationDotNet clInfoOperationDotNet, int nTypeWL, IntPtr NomTypeDotNet);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_AccesMembre(CInfoOperationDotNet clInfoOperationDotNet, int nMembre);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ErreurDotNet_AccesPropriete(CInfoOperationDotNet clInfoOperationDotNet, int nPropriete);


		/// <summary>
		/// Opens a call operation sized for the given number of parameters; every
		/// AppelDelegueDotNet must use the object returned here.
		/// </summary>
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern CInfoOperationDotNet AvantAppelDelegueDotNet(int nNbParametre);
		/// <summary>
		/// Returns 0 on failure; the error text is then available through
		/// GetErreurAppelDelegueDotNet on the same operation.
		/// </summary>
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern int AppelDelegueDotNet(CInfoOperationDotNet clInfoOperation, IntPtr pObjet, IntPtr pProcedure);
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr GetErreurAppelDelegueDotNet(CInfoOperationDotNet clInfoOperation);
		/// <summary>
		/// Ends an operation opened by AvantAppelDelegueDotNet; the operation must not be used
		/// afterwards.
		/// </summary>
		[DllImport( sNOM_VM, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void ApresAppelDelegueDotNet(CInfoOperationDotNet clInfoOperation);


		/// <summary>
		/// A single shared instance, so the parameter list below is shared by every caller that
		/// goes through it; filling it from two threads at once mixes their parameters.
		/// </summary>
		public static CAccesVM s_clAccesVM = new CAccesVM();

		/// <summary>
		/// Holds the parameters staged for the next ExecuteDelegate call; the list is not cleared
		/// after a call, so callers reset it before staging new values.
		/// </summary>
		private CParamList		m_clVMParamList	=new CParamList();


		public void ResetParamList()
		{
			m_clVMParamList.Reset();
		}
		/// <summary>
		/// Declares how many parameters will follow, so the list can be sized before AddParam is
		/// called.
		/// </summary>
		public void PrepareAddParams( int nNbrParam)
		{
			m_clVMParamList.PrepareAddParams(nNbrParam);
		}
		public void AddParam( Object o)
		{
			m_clVMParamList.AddParam(o);
		}
		public Object GetParam( int nIndice)
		{
			return m_clVMParamList.GetParam(nIndice);
		}
		public int nGetParamNbr()
		{
			return m_clVMParamList.nGetParamNbr();
		}

		/// <summary>
		/// Runs a runtime procedure with the parameters currently staged in the list; nObjectID and
		/// nMethodID are native handles passed through to the runtime unchanged.
		/// </summary>
		public Object ExecuteDelegate(IntPtr nObjectID, IntPtr nMethodID)
		{
			//Load the parameters from the list and convert them
			int				nNbParam	=nGetParamNbr();

			// The parameter count given here must match the number of stack slots filled below,
			// since each slot is addressed by its zero-based index, from 0 to nNbParam-1.
			CInfoOperationDotNet	clInfoOperation	=AvantAppelDelegueDotNet(nNbParam);
			CDotNetOperation		clDotNetOp		=new CDotNetOperation(clInfoOperation);

			// Closes the operation opened by AvantAppelDelegueDotNet however the call ends, once the
			// error text has been read from it.
			try
			{
				// Parameters are pushed in list order, so list index N becomes stack slot N; with
				// three parameters the slots are 0, 1 and 2.
				for ( int nIndexParam =0; nIndexParam<nNbParam; nIndexParam++)
					_bEmpileParametre(clDotNetOp, nIndexParam, GetParam(nIndexParam));



				// The runtime reports failure by returning 0; any other value counts as success, and
				// the error text has to be read from the same operation object before anything
				// releases it.
				int		rc	=AppelDelegueDotNet( clInfoOperation, nObjectID, nMethodID);

				if ( rc==0)
				{
					_xThrowVMErrorDelegueDotNet(clInfoOperation);
				}

				// The value handed back to the caller is always null; no result is read back from the
				// runtime stack.
				return null;
			}
			finally
			{
				ApresAppelDelegueDotNet(clInfoOperation);
			}
		}

		/// <summary>
		/// Runs a runtime procedure as an event handler, passing the sender and the event arguments
		/// directly; the staged parameter list is neither read nor changed.
		/// </summary>
		public void ExecuteDelegateEvents(IntPtr nObjectID, IntPtr nMethodID, Object src, EventArgs args)
		{
			// Event handlers always get exactly two stack slots: slot 0 holds the sender and slot
			// 1 the event arguments.
			CInfoOperationDotNet	clInfoOperation	=AvantAppelDelegueDotNet(2);
			CDotNetOperation		clDotNetOp		=new CDotNetOperation(clInfoOperation);

			// Closed the same way as in ExecuteDelegate.
			try
			{
				// Both event values go through the object path whatever their runtime type, so a
				// handler sees them as .NET object references, never as converted elementary values.
				clDotNetOp.SetPile_OBJET_NET( 0, src);
				clDotNetOp.SetPile_OBJET_NET( 1, args);

				// Same success rule as in ExecuteDelegate: a zero result means failure and becomes an
				// exception built from the runtime's error text.
				int		rc	=AppelDelegueDotNet( clInfoOperation, nObjectID, nMethodID);

				if ( rc==0)
				{
					_xThrowVMErrorDelegueDotNet(clInfoOperation);
				}
			}
			finally
			{
				ApresAppelDelegueDotNet(clInfoOperation);
			}
		}

		public static string _sGetErrorMessageDelegueDotNet(CInfoOperationDotNet clInfoOperation)
		{
			// The runtime hands the error message back as a BSTR, which is why it is read with
			// PtrToStringBSTR and not as a null-terminated string.
			IntPtr	xBstrError=GetErreurAppelDelegueDotNet(clInfoOperation);
			// A zero pointer yields null here, so the exception thrown by the caller may carry no
			// runtime text.
			return Marshal.PtrToStringBSTR(xBstrError);
		}

		public static void _xThrowVMErrorDelegueDotNet(CInfoOperationDotNet clInfoOperation)
		{
			string	sError	=_sGetErrorMessageDelegueDotNet(clInfoOperation);
			// Every runtime failure surfaces as a plain Exception whose message is the runtime's
			// own text; callers cannot tell error kinds apart by exception type.
			throw new Exception(sError);
		}


		/// <summary>
		/// Chooses the stack setter from the exact runtime type of the value, so the runtime
		/// receives a typed value rather than an opaque object reference.
		/// </summary>
		protected bool _bEmpileParametre(CDotNetOperation clNetOperation, int nIndice, Object oVal)
		{
			// GetType is called on the value, so a parameter must not be null when it reaches this
			// point.
			Type	clType=oVal.GetType();

			//Elementary Types
			if ( clType.Equals( typeof(bool))) return	clNetOperation.SetPile_BOOL(nIndice, (bool) oVal);
			else if ( clType.Equals( typeof(byte))) return	clNetOperation.SetPile_UI1(nIndice, (byte) oVal);
			else if ( clType.Equals( typeof(UInt16))) return	clNetOperation.SetPile_UI2(nIndice, (UInt16) oVal);
			else if ( clType.Equals( typeof(UInt32))) return	clNetOperation.SetPile_UI4(nIndice, (UInt32) oVal);
			else if ( clType.Equals( typeof(UInt64))) return	clNetOperation.SetPile_UI8(nIndice, (UInt64) oVal);
			else if ( clType.Equals( typeof(SByte))) return	clNetOperation.SetPile_I1(nIndice, (SByte) oVal);
			else if ( clType.Equals( typeof(Int16))) return	clNetOperation.SetPile_I2(nIndice, (Int16) oVal);
			else if ( clType.Equals( typeof(Int32))) return	clNetOperation.SetPile_I4(nIndice, (Int32) oVal);
			else if ( clType.Equals( typeof(Int64))) return	clNetOperation.SetPile_I8(nIndice, (Int64) oVal);
			else if ( clType.Equals( typeof(float))) return	clNetOperation.SetPile_R4(nIndice, (float) oVal);
			else if ( clType.Equals( typeof(double))) return	clNetOperation.SetPile_R8(nIndice, (double) oVal);
			else if ( clType.Equals( typeof(decimal))) return	clNetOperation.SetPile_DECIMAL(nIndice, (decimal) oVal);
			else if ( clType.Equals( typeof(IntPtr))) return	clNetOperation.SetPile_UIX(nIndice, (IntPtr) oVal);
			else if ( clType.Equals( typeof(string))) return	clNetOperation.SetPile_STR(nIndice, (string) oVal);
			else if ( clType.Equals( typeof(char))) return	clNetOperation.SetPile_CAR(nIndice, (char) oVal);
			else if ( clType.Equals( typeof(DateTime))) return	clNetOperation.SetPile_DATETIME(nIndice, (DateTime) oVal);
			else if ( clType.Equals( typeof(TimeSpan))) return	clNetOperation.SetPile_DUREE(nIndice, (TimeSpan) oVal);
			else 
				return	clNetOperation.SetPile_OBJET_NET(nIndice, oVal);
		}
	}
}
