using System;
using System.Reflection;

namespace WL
{
	/// <summary>
	/// What the machine does with one .NET type: calls its public methods, reads and writes its
	/// public fields and properties, and allocates its instances. A null object means a static
	/// access; otherwise the access is on that object. Each bool member is true on success; on a
	/// failure it reports through the operation and is false.
	/// </summary>
	class CDotNetType
	{
		private Type	m_clType;

		public CDotNetType(Type clType)
		{
			m_clType = clType;
		}

		public string sNom
		{
			get { return m_clType.FullName; }
		}

		private static BindingFlags __s_nAcces(object clObjet)
		{
			return BindingFlags.Public | (clObjet == null ? BindingFlags.Static : BindingFlags.Instance);
		}

		/// <summary>
		/// The method or constructor with NbParametre parameters and, for a method, the name Nom;
		/// where several fit, the one whose parameter types are ParametreNET. Null when none fits.
		/// </summary>
		private static MethodBase __s_clChoisit(MethodBase[] tabMethodes, CDotNetMethode clMethode)
		{
			MethodBase	clChoix		= null;
			int			nNbChoix	= 0;

			foreach (MethodBase clCandidat in tabMethodes)
			{
				ParameterInfo[]	tabParametres	= clCandidat.GetParameters();

				if ((clCandidat.IsConstructor || clCandidat.Name == clMethode.Nom) && tabParametres.Length == clMethode.NbParametre)
				{
					if (string.Join(",", Array.ConvertAll(tabParametres, clParametre => clParametre.ParameterType.FullName)) == clMethode.ParametreNET)
						return clCandidat;
					clChoix = clCandidat;
					nNbChoix++;
				}
			}
			return nNbChoix == 1 ? clChoix : null;
		}

		/// <summary>
		/// The parameters from slots 0 to N-1, converted to the parameter types; null when one of
		/// them can't be, with the error reported.
		/// </summary>
		private static object[] __s_tabGetParametres(MethodBase clMethode, CDotNetOperation clOperation)
		{
			ParameterInfo[]	tabParametres	= clMethode.GetParameters();
			object[]		tabValeurs		= new object[tabParametres.Length];

			for (int i = 0; i < tabParametres.Length; i++)
			{
				if (!clOperation.bGetPile(i, tabParametres[i].ParameterType, out tabValeurs[i]))
					return null;
			}
			return tabValeurs;
		}

		public bool bAppelleMethode(object clObjet, CDotNetMethode clMethode, CDotNetOperation clOperation)
		{
			MethodInfo	clMethodeInfo	= (MethodInfo)__s_clChoisit(m_clType.GetMethods(__s_nAcces(clObjet)), clMethode);
			object[]	tabValeurs;
			object		oResultat;

			if (clMethodeInfo == null)
			{
				clOperation.ErreurMethodeInconnue(this, clMethode);
				return false;
			}
			tabValeurs = __s_tabGetParametres(clMethodeInfo, clOperation);
			if (tabValeurs == null)
				return false;
			oResultat = clMethodeInfo.Invoke(clObjet, tabValeurs);
			return clMethodeInfo.ReturnType == typeof(void) || clOperation.bSetPile(0, oResultat);
		}

		/// <summary>
		/// A new instance, by the constructor's index among the public constructors.
		/// </summary>
		public CDotNetInstance clAlloue(int nConstructeur, CDotNetOperation clOperation)
		{
			ConstructorInfo[]	tabConstructeurs	= m_clType.GetConstructors();

			return _clAlloue(nConstructeur >= 0 && nConstructeur < tabConstructeurs.Length ? tabConstructeurs[nConstructeur] : null, clOperation);
		}

		/// <summary>
		/// A new instance, by the constructor that NbParametre and ParametreNET choose.
		/// </summary>
		public CDotNetInstance clAlloue(CDotNetMethode clMethode, CDotNetOperation clOperation)
		{
			return _clAlloue(__s_clChoisit(m_clType.GetConstructors(), clMethode), clOperation);
		}

		private CDotNetInstance _clAlloue(MethodBase clConstructeur, CDotNetOperation clOperation)
		{
			object[]	tabValeurs;

			if (clConstructeur == null)
			{
				clOperation.ErreurAllocation(this);
				return null;
			}
			tabValeurs = __s_tabGetParametres(clConstructeur, clOperation);
			if (tabValeurs == null)
				return null;
			return new CDotNetInstance(((ConstructorInfo)clConstructeur).Invoke(tabValeurs));
		}

		/// <summary>
		/// A public field, or property, by its index in the order in which reflection lists them.
		/// </summary>
		private MemberInfo _clGetMembre(object clObjet, int nIndice, bool bPropriete, CDotNetOperation clOperation)
		{
			MemberInfo[]	tabMembres	= bPropriete ? (MemberInfo[])m_clType.GetProperties(__s_nAcces(clObjet)) : m_clType.GetFields(__s_nAcces(clObjet));

			if (nIndice >= 0 && nIndice < tabMembres.Length)
				return tabMembres[nIndice];
			if (bPropriete)
				clOperation.ErreurAccesPropriete(nIndice);
			else
				clOperation.ErreurAccesMembre(nIndice);
			return null;
		}

		/// <summary>
		/// A public field of that name where bChamp, else a property of that name where bPropriete.
		/// </summary>
		private MemberInfo _clGetMembre(object clObjet, string sNom, bool bChamp, bool bPropriete, bool bEcriture, CDotNetOperation clOperation)
		{
			MemberInfo	clMembre	= bChamp ? m_clType.GetField(sNom, __s_nAcces(clObjet)) : null;

			if (clMembre == null && bPropriete)
				clMembre = m_clType.GetProperty(sNom, __s_nAcces(clObjet));
			if (clMembre == null && bEcriture)
				clOperation.ErreurEcritureMembrePropriete(this, sNom);
			else if (clMembre == null)
				clOperation.ErreurLectureMembrePropriete(this, sNom);
			return clMembre;
		}

		/// <summary>
		/// Puts the value of the field or property in slot 0.
		/// </summary>
		private static bool __s_bLit(object clObjet, MemberInfo clMembre, CDotNetOperation clOperation)
		{
			FieldInfo	clChamp	= clMembre as FieldInfo;

			if (clMembre == null)
				return false;
			return clOperation.bSetPile(0, clChamp != null ? clChamp.GetValue(clObjet) : ((PropertyInfo)clMembre).GetValue(clObjet, null));
		}

		/// <summary>
		/// Sets the field or property to the value in slot 0.
		/// </summary>
		private static bool __s_bEcrit(object clObjet, MemberInfo clMembre, CDotNetOperation clOperation)
		{
			FieldInfo	clChamp	= clMembre as FieldInfo;
			object		oValeur;

			if (clMembre == null || !clOperation.bGetPile(0, clChamp != null ? clChamp.FieldType : ((PropertyInfo)clMembre).PropertyType, out oValeur))
				return false;
			if (clChamp != null)
				clChamp.SetValue(clObjet, oValeur);
			else
				((PropertyInfo)clMembre).SetValue(clObjet, oValeur, null);
			return true;
		}

		public bool bGetMembre(object clObjet, int nMembre, CDotNetOperation clOperation)
		{
			return __s_bLit(clObjet, _clGetMembre(clObjet, nMembre, false, clOperation), clOperation);
		}

		public bool bGetMembre(object clObjet, string sNom, CDotNetOperation clOperation)
		{
			return __s_bLit(clObjet, _clGetMembre(clObjet, sNom, true, false, false, clOperation), clOperation);
		}

		public bool bSetMembre(object clObjet, int nMembre, CDotNetOperation clOperation)
		{
			return __s_bEcrit(clObjet, _clGetMembre(clObjet, nMembre, false, clOperation), clOperation);
		}

		public bool bSetMembre(object clObjet, string sNom, CDotNetOperation clOperation)
		{
			return __s_bEcrit(clObjet, _clGetMembre(clObjet, sNom, true, false, true, clOperation), clOperation);
		}

		public bool bGetPropriete(object clObjet, int nPropriete, CDotNetOperation clOperation)
		{
			return __s_bLit(clObjet, _clGetMembre(clObjet, nPropriete, true, clOperation), clOperation);
		}

		public bool bGetPropriete(object clObjet, string sNom, CDotNetOperation clOperation)
		{
			return __s_bLit(clObjet, _clGetMembre(clObjet, sNom, false, true, false, clOperation), clOperation);
		}

		public bool bSetPropriete(object clObjet, int nPropriete, CDotNetOperation clOperation)
		{
			return __s_bEcrit(clObjet, _clGetMembre(clObjet, nPropriete, true, clOperation), clOperation);
		}

		public bool bSetPropriete(object clObjet, string sNom, CDotNetOperation clOperation)
		{
			return __s_bEcrit(clObjet, _clGetMembre(clObjet, sNom, false, true, true, clOperation), clOperation);
		}

		public bool bGetMembrePropriete(object clObjet, string sNom, CDotNetOperation clOperation)
		{
			return __s_bLit(clObjet, _clGetMembre(clObjet, sNom, true, true, false, clOperation), clOperation);
		}

		public bool bSetMembrePropriete(object clObjet, string sNom, CDotNetOperation clOperation)
		{
			return __s_bEcrit(clObjet, _clGetMembre(clObjet, sNom, true, true, true, clOperation), clOperation);
		}
	}
}
