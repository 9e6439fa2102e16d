/*
 * Wraps a .NET object with its CDotNetType so native code can hold it as a COM IUnknown pointer
 * and get it back. An instance is built from a type alone, with the object set later through
 * clObjet, copied from another instance, or built from an object whose runtime type is read.
 * bCompareInstance holds the equality rule, and bLibere drops the object but keeps the type.
 */
using System;
using System.Runtime.InteropServices;

namespace WL
{
    class CDotNetInstance
    {
        private object m_clObjet;
        private CDotNetType m_clType;

        public object clObjet
        {
            get
            {
                return m_clObjet;
            }
            set
            {
                m_clObjet = value;
            }
        }
        public CDotNetType clType { get { return m_clType; } }

        public CDotNetInstance(CDotNetType clType)
        {
			m_clType = clType;
        }

		public CDotNetInstance(CDotNetInstance clSource)
		{
            m_clObjet = clSource.m_clObjet;
			m_clType = clSource.m_clType;
		}

        /// <summary>
        /// clObjet must not be null, since its GetType call is what fills the type.
        /// </summary>
        public CDotNetInstance(object clObjet)
        {
            m_clObjet = clObjet;
            m_clType = new CDotNetType(clObjet.GetType());
        }

		public IntPtr pGetPointerForThis()
		{
            // Marshal.GetIUnknownForObject adds a COM reference, so each pointer returned here
            // needs a matching Marshal.Release.
            return Marshal.GetIUnknownForObject(this);
		}

		public static CDotNetInstance clGetInstanceForPointer( IntPtr pInstance )
		{
			if (pInstance == IntPtr.Zero)
				return null;

            // If the pointer's object is not a CDotNetInstance, this cast throws
            // InvalidCastException.
            return (CDotNetInstance)Marshal.GetObjectForIUnknown(pInstance);
		}

        public static bool bCompareInstance(CDotNetInstance clInstance1, CDotNetInstance clInstance2)
        {
            
            try
            {
                if (clInstance1 == null && clInstance2 == null) 
                {
                    return true;
                }
                
                if (clInstance1 == null || clInstance2 == null)
                {
                    return false;
                }
               
                // On garde le code abouti qui suit, mais les .NET variables sont 
                // considérées égales si même valeurs.
                object clObjet1 = clInstance1.clObjet;
				object clObjet2 = clInstance2.clObjet;

				// Cas null

				if (clObjet1 == null && clObjet2 == null) 
					return true;

				if (clObjet1 == null || clObjet2 == null) 
					return false;

				// Two reference types compare by identity even when their contents match; if
				// either is a value type, object.Equals compares values, so two boxed ints 5 are
				// equal.
				System.Type clType1 = clObjet1.GetType();
                System.Type clType2 = clObjet2.GetType();

                // Si les deux sont des classes un peu plus rapides
                if (clType1.IsClass && clType2.IsClass)
                {
                    // Si les adresses mémoire des classes sont différentes, le & WL renvoyé est bien 
                    // différent.
                    return object.ReferenceEquals(clObjet1,clObjet2);
                }

                return object.Equals(clObjet1, clObjet2);
            }
            catch (Exception)
            {
 
            } 
            // Reached only after a caught exception, which counts as not equal.
            return false;
        }
        public bool bLibere(CInfoOperationDotNet clInfoOperationDotNet)
        {
            m_clObjet = null;
            return true;
         }
    }
}
