/*
 * Resolves .NET types from an assembly name plus a namespace and class name, loading assemblies on
 * demand and remembering each one it loads. clGetType builds the full name and calls
 * __clGetTypeDotNet, which tries Type.GetType, then each remembered assembly, and only then
 * clChargeAssemblage. The shared instance gclManager holds that list for all callers, so an
 * assembly loaded once is searched on later lookups without being loaded again.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WL
{
    class CDotNetManager
    {
        private List<Assembly> clTabAssemblage = new List<Assembly>();
        public static CDotNetManager gclManager = new CDotNetManager();

        /// <summary>
        /// Tries four loads in turn, stops at the first that succeeds, and swallows every
        /// exception. For "C:\libs\Foo.Bar.dll" it tries LoadFrom("Foo.Bar.dll"),
        /// Load("Foo.Bar.dll"), LoadFrom("Foo"), then Load("Foo"). The directory part is dropped,
        /// so LoadFrom resolves the bare file name against the current directory.
        /// </summary>
        private Assembly clChargeAssemblage(string sAssemblage)
        {
            Assembly clAssemblage = null;
            string[] tabMorceauxChemin = sAssemblage.Split('\\');
            string sLastPart = tabMorceauxChemin[tabMorceauxChemin.Length-1];
          
            try
            {
                // On essaye un Load From
                clAssemblage = Assembly.LoadFrom(sLastPart);
            }
            catch (Exception)
            {
            }
            if (clAssemblage == null)
            {
                // On essaye un Load seul
				try
				{
					clAssemblage = Assembly.Load(sLastPart);
				}
				catch (Exception)
				{
				}
               
                if (clAssemblage == null)
                {
                    // On retient seulement le premier morceau du nom de l assemblage ( pas les extensions )
                    string[] tabMorceauxNom = sLastPart.Split('.');       
                    // Keeps only the text before the first dot, so "Foo.Bar.dll" gives "Foo", not
                    // "Foo.Bar".
                    string sBaseName = tabMorceauxNom[0];
                    try
                    {           
                        // On essaye un Load From             
                        clAssemblage = Assembly.LoadFrom(sBaseName);
                    }
                    catch (Exception)
                    {
                    }
                    if (clAssemblage == null)
                    {
                        // On essaye un Load seul
                        try
                        {
                            clAssemblage = Assembly.Load(sBaseName);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }   
            }
            if (clAssemblage != null)
            {
                // On le met dans la liste
                clTabAssemblage.Add(clAssemblage);
                return clAssemblage;
            }
            return null;
        }

        private Type __clGetTypeDotNet(string sAssemblage, string sNomCompletClasse)
        {
            // Without an assembly qualifier, Type.GetType searches only the calling assembly and
            // mscorlib.
            Type clClasse = Type.GetType(sNomCompletClasse);
            if (clClasse != null)
            {
                return clClasse;
            }
            // On le cherche dans les assemblages connus

            foreach (Assembly clAssemblage in clTabAssemblage)
            {
                clClasse = clAssemblage.GetType(sNomCompletClasse);
                if (clClasse != null)
                {
                    return clClasse;
                }
            }

            // Pas trouvé, on charge l'assemblage si besoin

            Assembly clAssemblageLoaded = clChargeAssemblage(sAssemblage);

            if (clAssemblageLoaded == null)
                return null;
            
            // A newly loaded assembly stays in the list even when it lacks the class, and null is
            // then returned.
            return clAssemblageLoaded.GetType(sNomCompletClasse);
        }

        public CDotNetType clGetType(CDotNetClasse clClasse)
        {
            // NameSpace "System.Text" and Classe "StringBuilder" give "System.Text.StringBuilder".
            string sNomCompletClasse = clClasse.NameSpace + "." + clClasse.Classe;
            Type clClasseSystem = __clGetTypeDotNet(clClasse.Assemblage, sNomCompletClasse);
            if (clClasseSystem != null)
            {
                return new CDotNetType(clClasseSystem);
            }
            return null;
        }
        /// <summary>
        /// Returns 0 for any name; clGetMethode and nAjouteMethode below likewise return fixed
        /// values.
        /// </summary>
        public int nGetIDMethode(string csMethode)
        {
            return 0;
        }
        public MethodInfo clGetMethode(int nIdentifiant)
        {
            return null;
        }
        public int nAjouteMethode(MethodInfo clMethode)
        {
            return 0;
        }
    }
};
