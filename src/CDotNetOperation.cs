using System;
using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// One operation of the machine: turns .NET values into values on its stack and back through
	/// the imports of CAccesVM, and reports errors on it. Parameters are slots 0 to N-1; a result
	/// goes to slot 0, and a value to write is taken from slot 0.
	/// </summary>
	class CDotNetOperation
	{
		/// <summary>
		/// The machine's type codes (nTypeWL), one for each stack type; the stand-in in stubs/ uses
		/// the same. Code 0 asks ConvertitPileDotNet for no conversion and gives the slot's own type.
		/// </summary>
		public const int	nTYPE_AUCUN		= 0;
		public const int	nTYPE_BOOL		= 1;
		public const int	nTYPE_UI1		= 2;
		public const int	nTYPE_UI2		= 3;
		public const int	nTYPE_UI4		= 4;
		public const int	nTYPE_UI8		= 5;
		public const int	nTYPE_I1		= 6;
		public const int	nTYPE_I2		= 7;
		public const int	nTYPE_I4		= 8;
		public const int	nTYPE_I8		= 9;
		public const int	nTYPE_R4		= 10;
		public const int	nTYPE_R8		= 11;
		public const int	nTYPE_DECIMAL	= 12;
		public const int	nTYPE_UIX		= 13;
		public const int	nTYPE_STR		= 14;
		public const int	nTYPE_CAR		= 15;
		public const int	nTYPE_DATETIME	= 16;
		public const int	nTYPE_DUREE		= 17;
		public const int	nTYPE_OBJET_NET	= 18;
		public const int	nTYPE_ARR		= 19;

		/// <summary>
		/// The .NET type of each type code, by its index.
		/// </summary>
		private static readonly Type[]	s_tabTypeDotNet	= { null, typeof(bool), typeof(byte), typeof(UInt16), typeof(UInt32), typeof(UInt64), typeof(sbyte), typeof(Int16), typeof(Int32), typeof(Int64), typeof(float), typeof(double), typeof(decimal), typeof(IntPtr), typeof(string), typeof(char), typeof(DateTime), typeof(TimeSpan), typeof(object), typeof(Array) };

		private CInfoOperationDotNet	m_clInfo;

		public CDotNetOperation(CInfoOperationDotNet clInfo)
		{
			m_clInfo = clInfo;
		}

		/// <summary>
		/// The stack type that holds a value of this .NET type; any type without one of its own
		/// goes as an object.
		/// </summary>
		public static int nGetTypeWL(Type clType)
		{
			int	nTypeWL	= clType.IsArray ? nTYPE_ARR : Array.IndexOf(s_tabTypeDotNet, clType);

			return nTypeWL > 0 ? nTypeWL : nTYPE_OBJET_NET;
		}

		public bool SetPile_BOOL(int nIndice, bool bValeur) { return _bEcritPile(nIndice, nTYPE_BOOL, bValeur); }
		public bool SetPile_UI1(int nIndice, byte nValeur) { return _bEcritPile(nIndice, nTYPE_UI1, nValeur); }
		public bool SetPile_UI2(int nIndice, UInt16 nValeur) { return _bEcritPile(nIndice, nTYPE_UI2, nValeur); }
		public bool SetPile_UI4(int nIndice, UInt32 nValeur) { return _bEcritPile(nIndice, nTYPE_UI4, nValeur); }
		public bool SetPile_UI8(int nIndice, UInt64 nValeur) { return _bEcritPile(nIndice, nTYPE_UI8, nValeur); }
		public bool SetPile_I1(int nIndice, sbyte nValeur) { return _bEcritPile(nIndice, nTYPE_I1, nValeur); }
		public bool SetPile_I2(int nIndice, Int16 nValeur) { return _bEcritPile(nIndice, nTYPE_I2, nValeur); }
		public bool SetPile_I4(int nIndice, Int32 nValeur) { return _bEcritPile(nIndice, nTYPE_I4, nValeur); }
		public bool SetPile_I8(int nIndice, Int64 nValeur) { return _bEcritPile(nIndice, nTYPE_I8, nValeur); }
		public bool SetPile_R4(int nIndice, float rValeur) { return _bEcritPile(nIndice, nTYPE_R4, rValeur); }
		public bool SetPile_R8(int nIndice, double rValeur) { return _bEcritPile(nIndice, nTYPE_R8, rValeur); }
		public bool SetPile_DECIMAL(int nIndice, decimal rValeur) { return _bEcritPile(nIndice, nTYPE_DECIMAL, rValeur); }
		public bool SetPile_UIX(int nIndice, IntPtr nValeur) { return _bEcritPile(nIndice, nTYPE_UIX, nValeur); }
		public bool SetPile_STR(int nIndice, string sValeur) { return _bEcritPile(nIndice, nTYPE_STR, sValeur); }
		public bool SetPile_CAR(int nIndice, char cValeur) { return _bEcritPile(nIndice, nTYPE_CAR, cValeur); }
		public bool SetPile_DATETIME(int nIndice, DateTime clValeur) { return _bEcritPile(nIndice, nTYPE_DATETIME, clValeur); }
		public bool SetPile_DUREE(int nIndice, TimeSpan clValeur) { return _bEcritPile(nIndice, nTYPE_DUREE, clValeur); }
		public bool SetPile_OBJET_NET(int nIndice, object clValeur) { return _bEcritPile(nIndice, nTYPE_OBJET_NET, clValeur); }

		/// <summary>
		/// Writes any .NET value to a slot by its runtime type; null goes as an object.
		/// </summary>
		public bool bSetPile(int nIndice, object oValeur)
		{
			return _bEcritPile(nIndice, oValeur == null ? nTYPE_OBJET_NET : nGetTypeWL(oValeur.GetType()), oValeur);
		}

		private bool _bEcritPile(int nIndice, int nTypeWL, object oValeur)
		{
			if (_nEcrit(IntPtr.Zero, nIndice, nTypeWL, oValeur) != 0)
				return true;
			_AppelleAvecBSTR(oValeur == null ? null : oValeur.GetType().FullName, null, (pNom, p) => CAccesVM.ErreurDotNet_ConversionVersWL(m_clInfo, pNom, nTypeWL));
			return false;
		}

		/// <summary>
		/// Writes a value of the type code to a slot, or to an element when pTableau is an array of
		/// the machine. Strings cross as BSTR; UI8, I8, R4, R8 and DECIMAL as a pointer to the value.
		/// Returns what the machine returned: 0 when it refused the value.
		/// </summary>
		private int _nEcrit(IntPtr pTableau, int nIndice, int nTypeWL, object oValeur)
		{
			bool	bPile	= pTableau == IntPtr.Zero;
			IntPtr	pValeur	= IntPtr.Zero;

			try
			{
				if (nTypeWL == nTYPE_STR)
				{
					pValeur = Marshal.StringToBSTR((string)oValeur);
				}
				else if (nTypeWL == nTYPE_UI8 || (nTypeWL >= nTYPE_I8 && nTypeWL <= nTYPE_DECIMAL))
				{
					pValeur = Marshal.AllocHGlobal(Marshal.SizeOf(oValeur));
					Marshal.StructureToPtr(oValeur, pValeur, false);
				}
				switch (nTypeWL)
				{
					case nTYPE_BOOL:	return bPile ? CAccesVM.PileDotNet_SetBOOL(m_clInfo, nIndice, (bool)oValeur) : CAccesVM.TabDotNet_SetBOOL(m_clInfo, pTableau, nIndice, (bool)oValeur);
					case nTYPE_UI1:		return bPile ? CAccesVM.PileDotNet_SetUI1(m_clInfo, nIndice, (byte)oValeur) : CAccesVM.TabDotNet_SetUI1(m_clInfo, pTableau, nIndice, (byte)oValeur);
					case nTYPE_UI2:		return bPile ? CAccesVM.PileDotNet_SetUI2(m_clInfo, nIndice, (UInt16)oValeur) : CAccesVM.TabDotNet_SetUI2(m_clInfo, pTableau, nIndice, (UInt16)oValeur);
					case nTYPE_UI4:		return bPile ? CAccesVM.PileDotNet_SetUI4(m_clInfo, nIndice, (UInt32)oValeur) : CAccesVM.TabDotNet_SetUI4(m_clInfo, pTableau, nIndice, (UInt32)oValeur);
					case nTYPE_UI8:		return bPile ? CAccesVM.PileDotNet_SetUI8(m_clInfo, nIndice, pValeur) : CAccesVM.TabDotNet_SetUI8(m_clInfo, pTableau, nIndice, pValeur);
					case nTYPE_I1:		return bPile ? CAccesVM.PileDotNet_SetI1(m_clInfo, nIndice, (sbyte)oValeur) : CAccesVM.TabDotNet_SetI1(m_clInfo, pTableau, nIndice, (sbyte)oValeur);
					case nTYPE_I2:		return bPile ? CAccesVM.PileDotNet_SetI2(m_clInfo, nIndice, (Int16)oValeur) : CAccesVM.TabDotNet_SetI2(m_clInfo, pTableau, nIndice, (Int16)oValeur);
					case nTYPE_I4:		return bPile ? CAccesVM.PileDotNet_SetI4(m_clInfo, nIndice, (Int32)oValeur) : CAccesVM.TabDotNet_SetI4(m_clInfo, pTableau, nIndice, (Int32)oValeur);
					case nTYPE_I8:		return bPile ? CAccesVM.PileDotNet_SetI8(m_clInfo, nIndice, pValeur) : CAccesVM.TabDotNet_SetI8(m_clInfo, pTableau, nIndice, pValeur);
					case nTYPE_R4:		return bPile ? CAccesVM.PileDotNet_SetR4(m_clInfo, nIndice, pValeur) : CAccesVM.TabDotNet_SetR4(m_clInfo, pTableau, nIndice, pValeur);
					case nTYPE_R8:		return bPile ? CAccesVM.PileDotNet_SetR8(m_clInfo, nIndice, pValeur) : CAccesVM.TabDotNet_SetR8(m_clInfo, pTableau, nIndice, pValeur);
					case nTYPE_DECIMAL:	return bPile ? CAccesVM.PileDotNet_SetDECIMAL(m_clInfo, nIndice, pValeur) : CAccesVM.TabDotNet_SetDECIMAL(m_clInfo, pTableau, nIndice, pValeur);
					case nTYPE_UIX:		return bPile ? CAccesVM.PileDotNet_SetUIX(m_clInfo, nIndice, (IntPtr)oValeur) : CAccesVM.TabDotNet_SetUIX(m_clInfo, pTableau, nIndice, (IntPtr)oValeur);
					case nTYPE_STR:		return bPile ? CAccesVM.PileDotNet_SetSTR(m_clInfo, nIndice, pValeur) : CAccesVM.TabDotNet_SetSTR(m_clInfo, pTableau, nIndice, pValeur);
					case nTYPE_CAR:		return bPile ? CAccesVM.PileDotNet_SetCAR(m_clInfo, nIndice, (char)oValeur) : CAccesVM.TabDotNet_SetCAR(m_clInfo, pTableau, nIndice, (char)oValeur);
					case nTYPE_DATETIME:
						DateTime		clDate		= (DateTime)oValeur;
						CDateTimeDotNet	clDateWL	= new CDateTimeDotNet();

						clDateWL.nAnnee			= clDate.Year;
						clDateWL.nMois			= clDate.Month;
						clDateWL.nJour			= clDate.Day;
						clDateWL.nHeure			= clDate.Hour;
						clDateWL.nMinute		= clDate.Minute;
						clDateWL.nSeconde		= clDate.Second;
						clDateWL.nMilliseconde	= clDate.Millisecond;
						return bPile ? CAccesVM.PileDotNet_SetDATETIME(m_clInfo, nIndice, clDateWL) : CAccesVM.TabDotNet_SetDATETIME(m_clInfo, pTableau, nIndice, clDateWL);
					case nTYPE_DUREE:
						CDureeDotNet	clDureeWL	= new CDureeDotNet();

						clDureeWL.nMillisecondes = (long)((TimeSpan)oValeur).TotalMilliseconds;
						return bPile ? CAccesVM.PileDotNet_SetDUREE(m_clInfo, nIndice, clDureeWL) : CAccesVM.TabDotNet_SetDUREE(m_clInfo, pTableau, nIndice, clDureeWL);
					case nTYPE_OBJET_NET:
						IntPtr	pInstance	= oValeur == null ? IntPtr.Zero : new CDotNetInstance(oValeur).pGetPointerForThis();

						return bPile ? CAccesVM.PileDotNet_SetOBJET_NET(m_clInfo, nIndice, pInstance) : CAccesVM.TabDotNet_SetOBJET_NET(m_clInfo, pTableau, nIndice, pInstance);
					default:
						// An array of arrays has no element setter: the machine's arrays hold no arrays.
						return bPile ? _nEcritTableau(nIndice, (Array)oValeur) : 0;
				}
			}
			finally
			{
				if (nTypeWL == nTYPE_STR)
					Marshal.FreeBSTR(pValeur);
				else if (pValeur != IntPtr.Zero)
					Marshal.FreeHGlobal(pValeur);
			}
		}

		/// <summary>
		/// A .NET array goes to ARR as a new array of the machine, element by element.
		/// </summary>
		private int _nEcritTableau(int nIndice, Array tabValeur)
		{
			CTableauDotNet	clInfoTableau	= new CTableauDotNet();
			IntPtr			pTableau;

			clInfoTableau.nTypeElement	= nGetTypeWL(tabValeur.GetType().GetElementType());
			clInfoTableau.nNbElement	= tabValeur.Length;
			pTableau = CAccesVM.TabDotNet_GetTab(m_clInfo, clInfoTableau);
			if (pTableau == IntPtr.Zero)
				return 0;
			for (int i = 0; i < tabValeur.Length; i++)
			{
				if (_nEcrit(pTableau, i, clInfoTableau.nTypeElement, tabValeur.GetValue(i)) == 0)
					return 0;
			}
			return CAccesVM.PileDotNet_SetARR(m_clInfo, nIndice, pTableau);
		}

		/// <summary>
		/// Reads slot nIndice as a value of clType, converted first by the machine; System.Object
		/// takes the slot's own type. False, with the error reported, when the slot can't become it.
		/// </summary>
		public bool bGetPile(int nIndice, Type clType, out object oValeur)
		{
			int	nTypeVoulu	= clType == typeof(object) ? nTYPE_AUCUN : nGetTypeWL(clType);
			int	nTypeWL		= CAccesVM.ConvertitPileDotNet(m_clInfo, nIndice, nTypeVoulu);

			oValeur = null;
			if (nTypeWL == 0)
			{
				_AppelleAvecBSTR(clType.FullName, null, (pNom, p) => CAccesVM.ErreurDotNet_ConversionDepuisWL(m_clInfo, nTypeVoulu, pNom));
				return false;
			}
			if (nTypeWL != nTYPE_ARR)
			{
				oValeur = _oLit(IntPtr.Zero, nIndice, nTypeWL);
				return true;
			}

			// An array: the elements are read as the element type wanted, or as their own.
			IntPtr			pTableau		= CAccesVM.PileDotNet_GetARR(m_clInfo, nIndice);
			CTableauDotNet	clInfoTableau	= new CTableauDotNet();
			Type			clTypeElement;
			Array			tabValeur;

			CAccesVM.TabDotNet_GetInfo(m_clInfo, pTableau, clInfoTableau);
			clTypeElement	= clType.IsArray ? clType.GetElementType() : s_tabTypeDotNet[clInfoTableau.nTypeElement];
			tabValeur		= Array.CreateInstance(clTypeElement, clInfoTableau.nNbElement);
			for (int i = 0; i < clInfoTableau.nNbElement; i++)
				tabValeur.SetValue(_oLit(pTableau, i, clTypeElement == typeof(object) ? clInfoTableau.nTypeElement : nGetTypeWL(clTypeElement)), i);
			oValeur = tabValeur;
			return true;
		}

		/// <summary>
		/// Reads a slot, or an element when pTableau is an array of the machine, as the type code.
		/// </summary>
		private object _oLit(IntPtr pTableau, int nIndice, int nTypeWL)
		{
			bool	bPile	= pTableau == IntPtr.Zero;

			switch (nTypeWL)
			{
				case nTYPE_BOOL:	return (bPile ? CAccesVM.PileDotNet_GetBOOL(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetBOOL(m_clInfo, pTableau, nIndice)) != 0;
				case nTYPE_UI1:		return bPile ? CAccesVM.PileDotNet_GetUI1(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetUI1(m_clInfo, pTableau, nIndice);
				case nTYPE_UI2:		return bPile ? CAccesVM.PileDotNet_GetUI2(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetUI2(m_clInfo, pTableau, nIndice);
				case nTYPE_UI4:		return bPile ? CAccesVM.PileDotNet_GetUI4(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetUI4(m_clInfo, pTableau, nIndice);
				case nTYPE_UI8:		return Marshal.PtrToStructure(bPile ? CAccesVM.PileDotNet_GetUI8(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetUI8(m_clInfo, pTableau, nIndice), typeof(UInt64));
				case nTYPE_I1:		return bPile ? CAccesVM.PileDotNet_GetI1(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetI1(m_clInfo, pTableau, nIndice);
				case nTYPE_I2:		return bPile ? CAccesVM.PileDotNet_GetI2(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetI2(m_clInfo, pTableau, nIndice);
				case nTYPE_I4:		return bPile ? CAccesVM.PileDotNet_GetI4(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetI4(m_clInfo, pTableau, nIndice);
				case nTYPE_I8:		return Marshal.PtrToStructure(bPile ? CAccesVM.PileDotNet_GetI8(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetI8(m_clInfo, pTableau, nIndice), typeof(Int64));
				case nTYPE_R4:		return Marshal.PtrToStructure(bPile ? CAccesVM.PileDotNet_GetR4(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetR4(m_clInfo, pTableau, nIndice), typeof(float));
				case nTYPE_R8:		return Marshal.PtrToStructure(bPile ? CAccesVM.PileDotNet_GetR8(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetR8(m_clInfo, pTableau, nIndice), typeof(double));
				case nTYPE_DECIMAL:	return Marshal.PtrToStructure(bPile ? CAccesVM.PileDotNet_GetDECIMAL(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetDECIMAL(m_clInfo, pTableau, nIndice), typeof(decimal));
				case nTYPE_UIX:		return bPile ? CAccesVM.PileDotNet_GetUIX(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetUIX(m_clInfo, pTableau, nIndice);
				case nTYPE_STR:		return Marshal.PtrToStringBSTR(bPile ? CAccesVM.PileDotNet_GetSTR(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetSTR(m_clInfo, pTableau, nIndice));
				case nTYPE_CAR:		return (char)(bPile ? CAccesVM.PileDotNet_GetCAR(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetCAR(m_clInfo, pTableau, nIndice));
				case nTYPE_DATETIME:
					CDateTimeDotNet	clDateWL	= new CDateTimeDotNet();

					if (bPile)
						CAccesVM.PileDotNet_GetDATETIME(m_clInfo, nIndice, clDateWL);
					else
						CAccesVM.TabDotNet_GetDATETIME(m_clInfo, pTableau, nIndice, clDateWL);
					return new DateTime(clDateWL.nAnnee, clDateWL.nMois, clDateWL.nJour, clDateWL.nHeure, clDateWL.nMinute, clDateWL.nSeconde, clDateWL.nMilliseconde);
				case nTYPE_DUREE:
					CDureeDotNet	clDureeWL	= new CDureeDotNet();

					if (bPile)
						CAccesVM.PileDotNet_GetDUREE(m_clInfo, nIndice, clDureeWL);
					else
						CAccesVM.TabDotNet_GetDUREE(m_clInfo, pTableau, nIndice, clDureeWL);
					return TimeSpan.FromMilliseconds(clDureeWL.nMillisecondes);
				default:
					CDotNetInstance	clInstance	= CDotNetInstance.clGetInstanceForPointer(bPile ? CAccesVM.PileDotNet_GetOBJET_NET(m_clInfo, nIndice) : CAccesVM.TabDotNet_GetOBJET_NET(m_clInfo, pTableau, nIndice));

					return clInstance == null ? null : clInstance.clObjet;
			}
		}

		/// <summary>
		/// Calls the machine with two strings made BSTR for the call, and frees them after it.
		/// </summary>
		private static void _AppelleAvecBSTR(string s1, string s2, Action<IntPtr, IntPtr> fnAppel)
		{
			IntPtr	p1	= Marshal.StringToBSTR(s1);
			IntPtr	p2	= Marshal.StringToBSTR(s2);

			try
			{
				fnAppel(p1, p2);
			}
			finally
			{
				Marshal.FreeBSTR(p1);
				Marshal.FreeBSTR(p2);
			}
		}

		public void ErreurTypeInconnu(CDotNetClasse clClasse)
		{
			CAccesVM.ErreurDotNet_TypeInconnu(m_clInfo, clClasse.Info);
		}

		public void ErreurInstancePasAlloue(CDotNetType clType)
		{
			_AppelleAvecBSTR(clType.sNom, null, (pNom, p) => CAccesVM.ErreurDotNet_InstancePasAlloue(m_clInfo, pNom));
		}

		/// <summary>
		/// The text is that of the exception that the .NET code threw, not of the
		/// TargetInvocationException by which reflection wraps it.
		/// </summary>
		public void ErreurException(Exception e)
		{
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			_AppelleAvecBSTR(e.Message, null, (pTexte, p) => CAccesVM.ErreurDotNet_Exception(m_clInfo, pTexte));
		}

		public void ErreurMethodeInconnue(CDotNetType clType, CDotNetMethode clMethode)
		{
			_AppelleAvecBSTR(clType.sNom, null, (pNom, p) => CAccesVM.ErreurDotNet_MethodeInconnue(m_clInfo, pNom, clMethode.Info));
		}

		public void ErreurAllocation(CDotNetType clType)
		{
			_AppelleAvecBSTR(clType.sNom, null, (pNom, p) => CAccesVM.ErreurDotNet_Allocation(m_clInfo, pNom));
		}

		public void ErreurLectureMembrePropriete(CDotNetType clType, string sNom)
		{
			_AppelleAvecBSTR(clType.sNom, sNom, (pNomType, pNom) => CAccesVM.ErreurDotNet_LectureMembrePropriete(m_clInfo, pNomType, pNom));
		}

		public void ErreurEcritureMembrePropriete(CDotNetType clType, string sNom)
		{
			_AppelleAvecBSTR(clType.sNom, sNom, (pNomType, pNom) => CAccesVM.ErreurDotNet_EcritureMembrePropriete(m_clInfo, pNomType, pNom));
		}

		public void ErreurAccesMembre(int nMembre)
		{
			CAccesVM.ErreurDotNet_AccesMembre(m_clInfo, nMembre);
		}

		public void ErreurAccesPropriete(int nPropriete)
		{
			CAccesVM.ErreurDotNet_AccesPropriete(m_clInfo, nPropriete);
		}
	}
}
