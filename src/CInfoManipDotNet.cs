using System;
using System.Runtime.InteropServices;

namespace WL
{
	/// <summary>
	/// The table of callbacks handed to RunDotNet: one function pointer for each callback of
	/// CDotNetExecution, in this order.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	class CInfoManipDotNet
	{
		/// <summary>
		/// The machine finds each callback by its position, so fields move only in step with its
		/// table. All are pointer-sized, so the nth lies at n times IntPtr.Size:
		/// pDelegateAlloueObjet, the tenth, is at 72 bytes on 64-bit.
		/// </summary>
		public IntPtr	pDelegateAppelStatique;
		public IntPtr	pDelegateGetMembreStatique;
		public IntPtr	pDelegateGetMembreStatiqueNom;
		public IntPtr	pDelegateSetMembreStatique;
		public IntPtr	pDelegateSetMembreStatiqueNom;
		public IntPtr	pDelegateGetProprieteStatique;
		public IntPtr	pDelegateGetProprieteStatiqueNom;
		public IntPtr	pDelegateSetProprieteStatique;
		public IntPtr	pDelegateSetProprieteStatiqueNom;
		public IntPtr	pDelegateAlloueObjet;
		public IntPtr	pDelegateAlloueObjetNom;
		public IntPtr	pDelegateAppelInstance;
		public IntPtr	pDelegateGetMembreInstance;
		public IntPtr	pDelegateGetMembreInstanceNom;
		public IntPtr	pDelegateSetMembreInstance;
		public IntPtr	pDelegateSetMembreInstanceNom;
		public IntPtr	pDelegateGetProprieteInstance;
		public IntPtr	pDelegateGetProprieteInstanceNom;
		public IntPtr	pDelegateSetProprieteInstance;
		public IntPtr	pDelegateSetProprieteInstanceNom;
		public IntPtr	pDelegateGetMembreProprieteInstance;
		public IntPtr	pDelegateSetMembreProprieteInstance;
		public IntPtr	pDelegateLibereObjet;
		public IntPtr	pDelegateCopieObjet;
		public IntPtr	pDelegateCompareInstance;
	}
}
