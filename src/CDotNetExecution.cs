/*
 * Lets a native library drive .NET objects through callbacks. The constructor wraps each private
 * handler in a delegate, converts every delegate to a native function pointer, and stores the
 * pointers in one CInfoManipDotNet record. Run then passes that record to the native RunDotNet
 * entry point, trying several DLL locations in turn. On each callback, a handler wraps the passed
 * CInfoOperationDotNet in a CDotNetOperation, resolves either a type through
 * CDotNetManager.gclManager or an object through CDotNetInstance.clGetInstanceForPointer, and
 * forwards the request to CDotNetType or CDotNetInstance. Handlers answer 1 or 0, or a handle or
 * IntPtr.Zero, and most record exceptions on the operation instead of letting them reach native
 * code.
 */
using System;
using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// Owns both the callback delegates and the record of their function pointers. Because the
	/// delegates are fields of this object, they stay reachable for as long as the object does, and
	/// native code may call them during that time. The constructor must run before Run, because the
	/// record is filled only there.
	/// </summary>
	class CDotNetExecution
	{
		/// <summary>
		/// Native-callable signatures for the callbacks. Those taking a CXInfoClasseDotNet act on a
		/// type with no target object. Those taking an IntPtr act on an object whose handle was
		/// returned by an allocation or copy callback. Variants ending in Nom identify the member
		/// or constructor by a description record instead of an integer such as nMembre or
		/// nConstructeur.
		/// </summary>
		private delegate IntPtr	DelegateAlloueObjet(CXInfoClasseDotNet clClasse, int nConstructeur, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate IntPtr	DelegateAlloueObjetNom(CXInfoClasseDotNet clClasse, CXInfoMethodeDotNet clInfoConstructeur, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateAppelInstance(IntPtr pInstance, CXInfoMethodeDotNet clInfoMethode, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateAppelStatique(CXInfoClasseDotNet clClasse, CXInfoMethodeDotNet clInfoMethode, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateCompareInstance(IntPtr pInstance1, IntPtr pInstance2);
		private delegate IntPtr	DelegateCopieObjet(IntPtr pInstance);
		private delegate int	DelegateGetMembreInstance(IntPtr pInstance, int nMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateGetMembreInstanceNom(IntPtr pInstance, CXInfoMembreDotNet clMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateGetMembreProprieteInstance(IntPtr pInstance, CXInfoMembreDotNet clInfoMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateGetMembreStatique(CXInfoClasseDotNet clClasse, int nMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateGetMembreStatiqueNom(CXInfoClasseDotNet clClasse, CXInfoMembreDotNet clMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateGetProprieteInstance(IntPtr pInstance, int nPropriete, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateGetProprieteInstanceNom(IntPtr pInstance, CXInfoMembreDotNet clPropriete, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateGetProprieteStatique(CXInfoClasseDotNet clClasse, int nPropriete, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateGetProprieteStatiqueNom(CXInfoClasseDotNet clClasse, CXInfoMembreDotNet clPropriete, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateLibereObjet(IntPtr pInstance, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateSetMembreInstance(IntPtr pInstance, int nMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateSetMembreInstanceNom(IntPtr pInstance, CXInfoMembreDotNet clMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateSetMembreProprieteInstance(IntPtr pInstance, CXInfoMembreDotNet clInfoMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateSetMembreStatique(CXInfoClasseDotNet clClasse, int nMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateSetMembreStatiqueNom(CXInfoClasseDotNet clClasse, CXInfoMembreDotNet clMembre, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateSetProprieteInstance(IntPtr pInstance, int nPropriete, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateSetProprieteInstanceNom(IntPtr pInstance, CXInfoMembreDotNet clPropriete, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateSetProprieteStatique(CXInfoClasseDotNet clClasse, int nPropriete, CInfoOperationDotNet clInfoOperationDotNet);
		private delegate int	DelegateSetProprieteStatiqueNom(CXInfoClasseDotNet clClasse, CXInfoMembreDotNet clPropriete, CInfoOperationDotNet clInfoOperationDotNet);

		/// <summary>
		/// Set by the constructor to the instance being built, so the last CDotNetExecution
		/// constructed is the one reachable from this static field.
		/// </summary>
		public static CDotNetExecution		ms_clDotNetExecution;

		/// <summary>
		/// Each delegate is kept in a field, not only converted to a pointer. A pointer from
		/// Marshal.GetFunctionPointerForDelegate does not keep its delegate alive, so without these
		/// references the garbage collector could reclaim a delegate that native code still calls.
		/// </summary>
		private DelegateAppelStatique						m_DelegateAppelStatique;
		private DelegateGetMembreStatique					m_DelegateGetMembreStatique;
		private DelegateGetMembreStatiqueNom				m_DelegateGetMembreStatiqueNom;
		private DelegateSetMembreStatique					m_DelegateSetMembreStatique;
		private DelegateSetMembreStatiqueNom				m_DelegateSetMembreStatiqueNom;
		private DelegateGetProprieteStatique				m_DelegateGetProprieteStatique;
		private DelegateGetProprieteStatiqueNom				m_DelegateGetProprieteStatiqueNom;
		private DelegateSetProprieteStatique				m_DelegateSetProprieteStatique;
		private DelegateSetProprieteStatiqueNom				m_DelegateSetProprieteStatiqueNom;
		private DelegateAlloueObjet							m_DelegateAlloueObjet;
		private DelegateAlloueObjetNom						m_DelegateAlloueObjetNom;
		private DelegateAppelInstance						m_DelegateAppelInstance;
		private DelegateGetMembreInstance					m_DelegateGetMembreInstance;
		private DelegateGetMembreInstanceNom				m_DelegateGetMembreInstanceNom;
		private DelegateSetMembreInstance					m_DelegateSetMembreInstance;
		private DelegateSetMembreInstanceNom				m_DelegateSetMembreInstanceNom;
		private DelegateGetProprieteInstance				m_DelegateGetProprieteInstance;
		private DelegateGetProprieteInstanceNom				m_DelegateGetProprieteInstanceNom;
		private DelegateSetProprieteInstance				m_DelegateSetProprieteInstance;
		private DelegateSetProprieteInstanceNom				m_DelegateSetProprieteInstanceNom;
		private DelegateGetMembreProprieteInstance			m_DelegateGetMembreProprieteInstance;
		private DelegateSetMembreProprieteInstance			m_DelegateSetMembreProprieteInstance;
		private DelegateLibereObjet							m_DelegateLibereObjet;
		private DelegateCopieObjet							m_DelegateCopieObjet;
		private DelegateCompareInstance						m_DelegateCompareInstance;
		
		/// <summary>
		/// The three imports bind the same RunDotNet entry point and differ only in where the DLL
		/// is found. This first one uses the bare file name and the normal DLL search, and the next
		/// two use fixed absolute paths. Run tries them in that order.
		/// </summary>
		[DllImport("wp120vm.dll", EntryPoint = "RunDotNet")]
		private static extern int										RunDotNet_Relatif(CInfoManipDotNet pclManipDotNet);
		[DllImport(@"\Windows\GARRIRO\WD12.0\wp120vm.dll", EntryPoint = "RunDotNet")]
		private static extern int										RunDotNet_FrameworkDefaut(CInfoManipDotNet pclManipDotNet);
		[DllImport(@"\Storage Card\GARRIRO\WD12.0\wp120vm.dll", EntryPoint = "RunDotNet")]
		private static extern int										RunDotNet_FrameworkStorage(CInfoManipDotNet pclManipDotNet);
		
		/// <summary>
		/// The record handed to RunDotNet. The constructor writes one function pointer per callback
		/// into it, and the clInfoManipDotNet property exposes it.
		/// </summary>
		private CInfoManipDotNet		m_clManipDotNet =
											new CInfoManipDotNet();
		
		/// <summary>
		/// Runs in two phases. First it creates all twenty-five delegates, then it converts each
		/// one to a function pointer. Each delegate has to exist and be stored in its field before
		/// its pointer is taken.
		/// </summary>
		public CDotNetExecution()
		{
			// Publishes this instance statically before building the delegates.
			ms_clDotNetExecution = this;
			
			// Each delegate is bound to the instance method of the matching name, so callbacks run
			// against this object's state.
			m_DelegateAppelStatique						= new DelegateAppelStatique(nAppelStatique);
			m_DelegateGetMembreStatique					= new DelegateGetMembreStatique(nGetMembreStatique);
			m_DelegateGetMembreStatiqueNom				= new DelegateGetMembreStatiqueNom(nGetMembreStatiqueNom);
			m_DelegateSetMembreStatique					= new DelegateSetMembreStatique(nSetMembreStatique);
			m_DelegateSetMembreStatiqueNom				= new DelegateSetMembreStatiqueNom(nSetMembreStatiqueNom);
			m_DelegateGetProprieteStatique				= new DelegateGetProprieteStatique(nGetProprieteStatique);
			m_DelegateGetProprieteStatiqueNom			= new DelegateGetProprieteStatiqueNom(nGetProprieteStatiqueNom);
			m_DelegateSetProprieteStatique				= new DelegateSetProprieteStatique(nSetProprieteStatique);
			m_DelegateSetProprieteStatiqueNom			= new DelegateSetProprieteStatiqueNom(nSetProprieteStatiqueNom);
			
			m_DelegateAlloueObjet						= new DelegateAlloueObjet(nAlloueObjet);
			m_DelegateAlloueObjetNom					= new DelegateAlloueObjetNom(nAlloueObjetNom);
			m_DelegateAppelInstance						= new DelegateAppelInstance(nAppelInstance);
			m_DelegateGetMembreInstance					= new DelegateGetMembreInstance(nGetMembreInstance);
			m_DelegateGetMembreInstanceNom				= new DelegateGetMembreInstanceNom(nGetMembreInstanceNom);
			m_DelegateSetMembreInstance					= new DelegateSetMembreInstance(nSetMembreInstance);
			m_DelegateSetMembreInstanceNom				= new DelegateSetMembreInstanceNom(nSetMembreInstanceNom);
			m_DelegateGetProprieteInstance				= new DelegateGetProprieteInstance(nGetProprieteInstance);
			m_DelegateGetProprieteInstanceNom			= new DelegateGetProprieteInstanceNom(nGetProprieteInstanceNom);
			m_DelegateSetProprieteInstance				= new DelegateSetProprieteInstance(nSetProprieteInstance);
			m_DelegateSetProprieteInstanceNom			= new DelegateSetProprieteInstanceNom(nSetProprieteInstanceNom);
			m_DelegateGetMembreProprieteInstance		= new DelegateGetMembreProprieteInstance(nGetMembreProprieteInstance);
			m_DelegateSetMembreProprieteInstance		= new DelegateSetMembreProprieteInstance(nSetMembreProprieteInstance);
			m_DelegateLibereObjet						= new DelegateLibereObjet(nLibereObjet);
			m_DelegateCopieObjet						= new DelegateCopieObjet(nCopieObjet);
			m_DelegateCompareInstance					= new DelegateCompareInstance(nCompareInstance);
			
			// Copies the twenty-five pointers into the record. Each pDelegateX field receives the
			// pointer of m_DelegateX, so a callback added later needs a delegate type, a field, a
			// construction line and one assignment here.
			m_clManipDotNet.pDelegateCompareInstance =
				Marshal.GetFunctionPointerForDelegate(m_DelegateCompareInstance);			
			m_clManipDotNet.pDelegateAppelStatique =
				Marshal.GetFunctionPointerForDelegate(m_DelegateAppelStatique);			
			m_clManipDotNet.pDelegateGetMembreStatique =
				Marshal.GetFunctionPointerForDelegate(m_DelegateGetMembreStatique);			
			m_clManipDotNet.pDelegateGetMembreStatiqueNom =
				Marshal.GetFunctionPointerForDelegate(m_DelegateGetMembreStatiqueNom);			
			m_clManipDotNet.pDelegateSetMembreStatique =
				Marshal.GetFunctionPointerForDelegate(m_DelegateSetMembreStatique);			
			m_clManipDotNet.pDelegateSetMembreStatiqueNom =
				Marshal.GetFunctionPointerForDelegate(m_DelegateSetMembreStatiqueNom);			
			m_clManipDotNet.pDelegateGetProprieteStatique =
				Marshal.GetFunctionPointerForDelegate(m_DelegateGetProprieteStatique);			
			m_clManipDotNet.pDelegateGetProprieteStatiqueNom =
				Marshal.GetFunctionPointerForDelegate(m_DelegateGetProprieteStatiqueNom);			
			m_clManipDotNet.pDelegateSetProprieteStatique =
				Marshal.GetFunctionPointerForDelegate(m_DelegateSetProprieteStatique);			
			m_clManipDotNet.pDelegateSetProprieteStatiqueNom =
				Marshal.GetFunctionPointerForDelegate(m_DelegateSetProprieteStatiqueNom);			
			m_clManipDotNet.pDelegateAlloueObjet =
				Marshal.GetFunctionPointerForDelegate(m_DelegateAlloueObjet);			
			m_clManipDotNet.pDelegateAlloueObjetNom =
				Marshal.GetFunctionPointerForDelegate(m_DelegateAlloueObjetNom);			
			m_clManipDotNet.pDelegateAppelInstance =
				Marshal.GetFunctionPointerForDelegate(m_DelegateAppelInstance);			
			m_clManipDotNet.pDelegateGetMembreInstance =
				Marshal.GetFunctionPointerForDelegate(m_DelegateGetMembreInstance);			
			m_clManipDotNet.pDelegateGetMembreInstanceNom =
				Marshal.GetFunctionPointerForDelegate(m_DelegateGetMembreInstanceNom);			
			m_clManipDotNet.pDelegateSetMembreInstance =
				Marshal.GetFunctionPointerForDelegate(m_DelegateSetMembreInstance);			
			m_clManipDotNet.pDelegateSetMembreInstanceNom =
				Marshal.GetFunctionPointerForDelegate(m_DelegateSetMembreInstanceNom);			
			m_clManipDotNet.pDelegateGetProprieteInstance =
				Marshal.GetFunctionPointerForDelegate(m_DelegateGetProprieteInstance);			
			m_clManipDotNet.pDelegateGetProprieteInstanceNom =
				Marshal.GetFunctionPointerForDelegate(m_DelegateGetProprieteInstanceNom);			
			m_clManipDotNet.pDelegateSetProprieteInstance =
				Marshal.GetFunctionPointerForDelegate(m_DelegateSetProprieteInstance);			
			m_clManipDotNet.pDelegateSetProprieteInstanceNom =
				Marshal.GetFunctionPointerForDelegate(m_DelegateSetProprieteInstanceNom);			
			m_clManipDotNet.pDelegateGetMembreProprieteInstance =
				Marshal.GetFunctionPointerForDelegate(m_DelegateGetMembreProprieteInstance);			
			m_clManipDotNet.pDelegateSetMembreProprieteInstance =
				Marshal.GetFunctionPointerForDelegate(m_DelegateSetMembreProprieteInstance);			
			m_clManipDotNet.pDelegateLibereObjet =
				Marshal.GetFunctionPointerForDelegate(m_DelegateLibereObjet);			
			m_clManipDotNet.pDelegateCopieObjet =
				Marshal.GetFunctionPointerForDelegate(m_DelegateCopieObjet);			
		}
		
		/// <summary>
		/// Read-only access to the record the constructor filled and Run passes to native code.
		/// </summary>
		public CInfoManipDotNet	clInfoManipDotNet
		{
			get
			{
				return m_clManipDotNet;
			}
		}
		
		/// <summary>
		/// Converts the bool results of CDotNetType and CDotNetInstance to the int returned to
		/// native code: true gives 1 and false gives 0.
		/// </summary>
		private static int __s_ToInt(bool b)
		{
			if(b)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
		
		/// <summary>
		/// Calls a static method. It wraps the class and method descriptions, resolves the type
		/// through the manager, and calls bAppelleMethode with a null target. It returns 1 only
		/// when that call returns true. An unknown type or any exception is recorded on the
		/// operation and gives 0.
		/// </summary>
		private int nAppelStatique(CXInfoClasseDotNet clInfoClasse, CXInfoMethodeDotNet clInfoMethode, CInfoOperationDotNet clInfoOperationDotNet)
		{
			// The operation wrapper is created before the try, so the catch below can report into
			// it.
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			
			try
			{
				CDotNetClasse	clClasse;
				CDotNetMethode	clMethode;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clMethode		= new CDotNetMethode(clInfoMethode);
				// A null type means the manager knows no type for this class. That case is
				// recorded as an unknown-type error instead of being thrown.
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					// A null target is how every static handler in this class marks a static
					// request to CDotNetType.
					return __s_ToInt(clType.bAppelleMethode(null, clMethode, clOperation));
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				// Every exception stops here, so none passes back through the callback into the
				// native caller. The error is stored on the operation, and the method falls
				// through to return 0.
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Reads a static member chosen by the integer nMembre. It follows the same path as
		/// nAppelStatique but calls bGetMembre with a null target.
		/// </summary>
		private int nGetMembreStatique(CXInfoClasseDotNet clInfoClasse, int nMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			

			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					// Only the type, the integer and the operation are passed, so any value read
					// is delivered through clOperation, not through the return value, which only
					// signals success.
					return __s_ToInt(clType.bGetMembre(null, nMembre, clOperation));
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Name-based variant of nGetMembreStatique. The member name is decoded from its BSTR only
		/// after the type has been found, then passed to the string overload of bGetMembre.
		/// </summary>
		private int nGetMembreStatiqueNom(CXInfoClasseDotNet clInfoClasse, CXInfoMembreDotNet clInfoMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
								

			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					String	sNom;
					
					sNom	= __s_sGetNomMembre(clInfoMembre);
					return __s_ToInt(clType.bGetMembre(null, sNom, clOperation));
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Writes a static member chosen by integer. The value to store can only reach bSetMembre
		/// through clOperation, since nothing else carries data.
		/// </summary>
		private int nSetMembreStatique(CXInfoClasseDotNet clInfoClasse, int nMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			
			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					return __s_ToInt(clType.bSetMembre(null, nMembre, clOperation));
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Name-based static member write. It decodes the name after the type lookup succeeds and
		/// calls the string overload of bSetMembre.
		/// </summary>
		private int nSetMembreStatiqueNom(CXInfoClasseDotNet clInfoClasse, CXInfoMembreDotNet clInfoMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			

			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					String	sNom;
					
					sNom	= __s_sGetNomMembre(clInfoMembre);
					return __s_ToInt(clType.bSetMembre(null, sNom, clOperation));
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Reads a static property chosen by the integer nPropriete through bGetPropriete with a
		/// null target, with the same error handling as the other static handlers.
		/// </summary>
		private int nGetProprieteStatique(CXInfoClasseDotNet clInfoClasse, int nPropriete, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			
			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					return __s_ToInt(clType.bGetPropriete(null, nPropriete, clOperation));
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Reads a static property by name. The name comes from the BSTR in the description and
		/// goes to the string overload of bGetPropriete.
		/// </summary>
		private int nGetProprieteStatiqueNom(CXInfoClasseDotNet clInfoClasse, CXInfoMembreDotNet clInfoPropriete, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);

			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					String	sNom;
					
					sNom	= __s_sGetNomMembre(clInfoPropriete);
					return __s_ToInt(clType.bGetPropriete(null, sNom, clOperation));
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Writes a static property chosen by integer through bSetPropriete. It returns 0 on an
		/// unknown type or an exception.
		/// </summary>
		private int nSetProprieteStatique(CXInfoClasseDotNet clInfoClasse, int nPropriete, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			
			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					return __s_ToInt(clType.bSetPropriete(null, nPropriete, clOperation));
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Writes a static property by name. It decodes the name only once the type is known.
		/// </summary>
		private int nSetProprieteStatiqueNom(CXInfoClasseDotNet clInfoClasse, CXInfoMembreDotNet clInfoPropriete, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);

			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					String	sNom;
					
					sNom	= __s_sGetNomMembre(clInfoPropriete);
					return __s_ToInt(clType.bSetPropriete(null, sNom, clOperation));
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Creates an object using the constructor chosen by nConstructeur and returns the handle
		/// from pGetPointerForThis. It returns IntPtr.Zero on an unknown type or an exception. It
		/// also returns IntPtr.Zero when clAlloue returns null, and in that case this method
		/// records nothing itself.
		/// </summary>
		private IntPtr nAlloueObjet(CXInfoClasseDotNet clInfoClasse, int nConstructeur, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);

			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					CDotNetInstance		clInstance;
					
					// A null result falls out of both branches to the final IntPtr.Zero.
					clInstance = clType.clAlloue(nConstructeur, clOperation);
					if(clInstance != null)
					{
						return clInstance.pGetPointerForThis();
					}
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return IntPtr.Zero;
		}
		
		/// <summary>
		/// Same as nAlloueObjet, except the constructor is described by a CXInfoMethodeDotNet. That
		/// description is wrapped in a CDotNetMethode and passed to the other clAlloue overload.
		/// </summary>
		private IntPtr nAlloueObjetNom(CXInfoClasseDotNet clInfoClasse, CXInfoMethodeDotNet clInfoConstructeur, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);

			try
			{
				CDotNetClasse	clClasse;
				CDotNetType		clType;
				
				clClasse		= new CDotNetClasse(clInfoClasse);
				clType			= CDotNetManager.gclManager.clGetType(clClasse);
				if(clType != null)
				{
					CDotNetInstance		clInstance;
					CDotNetMethode		clMethode;
					
					clMethode 		= new CDotNetMethode(clInfoConstructeur);
					clInstance 		= clType.clAlloue(clMethode, clOperation);
					if(clInstance != null)
					{
						return clInstance.pGetPointerForThis();
					}
				}
				else
				{
					clOperation.ErreurTypeInconnu(clClasse);
				}		
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return IntPtr.Zero;
		}
		
		/// <summary>
		/// Calls an instance method on the object behind a handle. The handle is mapped back to its
		/// wrapper. If none is found, 0 is returned with no error recorded here. If the wrapper
		/// holds no object, the not-allocated error is recorded. Otherwise the call goes to the
		/// wrapper's own clType with clObjet as the target.
		/// </summary>
		private int nAppelInstance(IntPtr pInstance, CXInfoMethodeDotNet clInfoMethode, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				CDotNetMethode	clMethode;
				

				// The method description is wrapped before the handle is resolved, so it is built
				// even when the lookup finds nothing.
				clMethode		= new CDotNetMethode(clInfoMethode);
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					// A null target is what the static handlers use, so an instance request with
					// no object is stopped here and given its own error.
					if(clInstance.clObjet != null)
					{
						return __s_ToInt(clInstance.clType.bAppelleMethode(clInstance.clObjet, clMethode, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Reads an instance member chosen by integer on the object behind the handle. Null-handle
		/// and null-object cases are handled as in nAppelInstance.
		/// </summary>
		private int nGetMembreInstance(IntPtr pInstance, int nMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						return __s_ToInt(clInstance.clType.bGetMembre(clInstance.clObjet, nMembre, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Reads an instance member by name. The BSTR is decoded only after both the wrapper and
		/// its object are found.
		/// </summary>
		private int nGetMembreInstanceNom(IntPtr pInstance, CXInfoMembreDotNet clInfoMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				String			sNom;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						sNom	= __s_sGetNomMembre(clInfoMembre);
						return __s_ToInt(clInstance.clType.bGetMembre(clInstance.clObjet, sNom, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Writes an instance member chosen by integer through the wrapper's type. It returns 0
		/// when the handle maps to nothing, the object is missing, or an exception occurs.
		/// </summary>
		private int nSetMembreInstance(IntPtr pInstance, int nMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						return __s_ToInt(clInstance.clType.bSetMembre(clInstance.clObjet, nMembre, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Writes an instance member by name, decoded after both checks pass.
		/// </summary>
		private int nSetMembreInstanceNom(IntPtr pInstance, CXInfoMembreDotNet clInfoMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				String			sNom;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						sNom		= __s_sGetNomMembre(clInfoMembre);
						return __s_ToInt(clInstance.clType.bSetMembre(clInstance.clObjet, sNom, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Reads an instance property chosen by integer through bGetPropriete on the wrapper's
		/// type.
		/// </summary>
		private int nGetProprieteInstance(IntPtr pInstance, int nPropriete, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						return __s_ToInt(clInstance.clType.bGetPropriete(clInstance.clObjet, nPropriete, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Reads an instance property by name, passing the decoded string to bGetPropriete.
		/// </summary>
		private int nGetProprieteInstanceNom(IntPtr pInstance, CXInfoMembreDotNet clInfoPropriete, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				String			sNom;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						sNom		= __s_sGetNomMembre(clInfoPropriete);
						return __s_ToInt(clInstance.clType.bGetPropriete(clInstance.clObjet, sNom, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Writes an instance property chosen by integer through bSetPropriete.
		/// </summary>
		private int nSetProprieteInstance(IntPtr pInstance, int nPropriete, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						return __s_ToInt(clInstance.clType.bSetPropriete(clInstance.clObjet, nPropriete, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Writes an instance property by name, decoded after both checks pass.
		/// </summary>
		private int nSetProprieteInstanceNom(IntPtr pInstance, CXInfoMembreDotNet clInfoPropriete, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				String			sNom;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						sNom		= __s_sGetNomMembre(clInfoPropriete);
						return __s_ToInt(clInstance.clType.bSetPropriete(clInstance.clObjet, sNom, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Turns the native BSTR pointer in the description's Nom field into a managed string.
		/// Marshal.PtrToStringBSTR reads the length prefix and copies the characters, and it does
		/// not free the BSTR.
		/// </summary>
		private static String __s_sGetNomMembre(CXInfoMembreDotNet clInfoMembre)
		{
			return Marshal.PtrToStringBSTR(clInfoMembre.Nom);
		}
		
		/// <summary>
		/// Reads a member or property by name through bGetMembrePropriete. Unlike the other
		/// name-based handlers, it decodes the name before checking the wrapper. A failure while
		/// decoding therefore ends up in the catch even when the handle maps to nothing.
		/// </summary>
		private int nGetMembreProprieteInstance(IntPtr pInstance, CXInfoMembreDotNet clInfoMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				String			sNom;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				sNom			= __s_sGetNomMembre(clInfoMembre);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						return __s_ToInt(clInstance.clType.bGetMembrePropriete(clInstance.clObjet, sNom, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Write counterpart of nGetMembreProprieteInstance, calling bSetMembrePropriete. The name
		/// is also decoded before the wrapper and object checks.
		/// </summary>
		private int nSetMembreProprieteInstance(IntPtr pInstance, CXInfoMembreDotNet clInfoMembre, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				String			sNom;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				sNom			= __s_sGetNomMembre(clInfoMembre);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						return __s_ToInt(clInstance.clType.bSetMembrePropriete(clInstance.clObjet, sNom, clOperation));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Releases the object behind a handle through bLibere. bLibere receives the raw
		/// CInfoOperationDotNet, not the CDotNetOperation built here. The wrapper is used here only
		/// for the not-allocated and exception errors.
		/// </summary>
		private int nLibereObjet(IntPtr pInstance, CInfoOperationDotNet clInfoOperationDotNet)
		{
			CDotNetOperation	clOperation =
									new CDotNetOperation(clInfoOperationDotNet);
			try
			{
				CDotNetInstance	clInstance;
				
				clInstance		= CDotNetInstance.clGetInstanceForPointer(pInstance);
				
				if(clInstance != null)
				{
					if(clInstance.clObjet != null)
					{
						return __s_ToInt(clInstance.bLibere(clInfoOperationDotNet));
					}
					else
					{
						clOperation.ErreurInstancePasAlloue(clInstance.clType);
					}
				}
			}
			catch(Exception e)
			{
				clOperation.ErreurException(e);
			}
			
			return 0;
		}
		
		/// <summary>
		/// Duplicates the wrapper behind a handle with the CDotNetInstance copy constructor and
		/// returns a handle for the new wrapper. This callback gets no operation record and
		/// contains no try/catch, so the wrapper found for the handle goes straight to the
		/// constructor.
		/// </summary>
		private IntPtr nCopieObjet(IntPtr pInstance)
		{
			CDotNetInstance		clInstanceSource;
			CDotNetInstance		clInstanceCopie;
			
			clInstanceSource	= CDotNetInstance.clGetInstanceForPointer(pInstance);
			clInstanceCopie		= new CDotNetInstance(clInstanceSource);
			return clInstanceCopie.pGetPointerForThis();
		}
		
		/// <summary>
		/// Resolves both handles to wrappers and returns 1 when CDotNetInstance.bCompareInstance
		/// returns true, otherwise 0. Like nCopieObjet, it has no operation record and no
		/// try/catch.
		/// </summary>
		private int nCompareInstance(IntPtr pInstance1, IntPtr pInstance2)
		{
			CDotNetInstance		clInstance1;
			CDotNetInstance		clInstance2;
			
			clInstance1	= CDotNetInstance.clGetInstanceForPointer(pInstance1);
			clInstance2	= CDotNetInstance.clGetInstanceForPointer(pInstance2);
			
			return __s_ToInt(CDotNetInstance.bCompareInstance(clInstance1, clInstance2));
		}
		
		/// <summary>
		/// Starts the native side with the filled record. It tries the library by bare name first,
		/// then the two absolute locations. Any exception from an attempt, such as failing to load
		/// that DLL, moves on to the next one. The first call that returns normally ends Run, and
		/// its int result is ignored.
		/// </summary>
		public void Run()
		{
			try
			{
				// A failure to load or bind the DLL shows up as an exception at this call. The
				// empty catch below then moves on to the next location.
				RunDotNet_Relatif(m_clManipDotNet);
				return;
			}
			catch(Exception)
			{
				
			}
			
			try
			{
				RunDotNet_FrameworkDefaut(m_clManipDotNet);
				return;
			}
			catch(Exception)
			{
				
			}

			try
			{
				RunDotNet_FrameworkStorage(m_clManipDotNet);
				return;
			}
			catch(Exception)
			{
				
			}

			// If all three attempts threw, the bare-name import is called once more outside any
			// try, so its exception propagates to Main.
			RunDotNet_Relatif(m_clManipDotNet);
		}
		
		/// <summary>
		/// Entry point. It builds the CDotNetExecution, whose constructor prepares the callback
		/// record, then waits in Run until the native call returns. MTAThread puts the main thread
		/// in a multithreaded apartment.
		/// </summary>
		[MTAThread]
		static void Main()
		{
			// The constructor also stores this instance in ms_clDotNetExecution, so its delegates
			// stay reachable while native code runs.
			CDotNetExecution	clDotNetExecution = new CDotNetExecution();
			
			clDotNetExecution.Run();
			
		}
	}
}
