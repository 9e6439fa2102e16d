namespace WL
{
/// <summary>
/// Classe d'aide pour stocker les informations sur une classe pour l'analyse DotNet
/// Permet de stocker des informations non présentes dans la structure CXInfoClasseDotNet
/// </summary>
class CDotNetClasse
{
    public string Assemblage;
    public string NameSpace;
    public string Classe;

    private CXInfoClasseDotNet m_clInfo;
    public CXInfoClasseDotNet Info
    {
        get { return m_clInfo; }
    }

    public CDotNetClasse(CXInfoClasseDotNet clInfo)
    {
        m_clInfo = clInfo;
        // The three strings are copied from the BSTR pointers once, here, so later changes to the
        // pointers in the record are not seen by Assemblage, NameSpace or Classe.
        Assemblage = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(clInfo.Assemblage);
        NameSpace = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(clInfo.NameSpace);
        Classe = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(clInfo.Classe);
        
    }

}
}
