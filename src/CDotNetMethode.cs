namespace WL
{
/// <summary>
/// Classe d'aide pour stocker les informations sur une méthode pour l'analyse DotNet
/// permet de stocker des informations non présentes dans la structure CXInfoMethodeDotNet
/// </summary>
class CDotNetMethode
{
    public string Nom;
    public int NbParametre;
    public string ParametreNET;

    private CXInfoMethodeDotNet m_clInfo;
    /// <summary>
    /// Identifiant is read from and written to the stored record rather than kept in a field, so
    /// Info and this property stay in step.
    /// </summary>
    public int Identifiant
    {
        get {return m_clInfo.Identifiant; }
        set { m_clInfo.Identifiant = value; }
    }
    public CXInfoMethodeDotNet Info
    {
        get { return m_clInfo; }
    }

    public CDotNetMethode(CXInfoMethodeDotNet clInfo)
    {
        m_clInfo = clInfo;
        // Nom and ParametreNET are copied once at construction and do not follow later changes to
        // the record's pointers.
        Nom = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(clInfo.Nom);
        NbParametre = clInfo.NbParametre;
        ParametreNET = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(clInfo.ParametreNET);
    }
}
}
