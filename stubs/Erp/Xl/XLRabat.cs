// Stand-in for the ERP XL discount COM component (CDN.XLRabat): declaration only. The panel creates it through COM,
// which does not exist under Mono, so nothing implements it here.
namespace CDN
{
    /// <summary>
    /// Discount calculation for a document header or one article line. The caller fills the input properties,
    /// calls a Przelicz* method and reads the results.
    /// </summary>
    public interface XLRabat
    {
        /// <summary>Open ADODB connection to the company database.</summary>
        object PolaczenieFirmy { get; set; }

        int ElemTyp { get; set; }
        int ElemNumer { get; set; }
        int ElemLp { get; set; }
        int GIDNumerKnt { get; set; }
        int GIDNumerTwr { get; set; }
        double Ilosc { get; set; }
        /// <summary>Seconds since 1990-01-01.</summary>
        int DataDokumentu { get; set; }
        /// <summary>Seconds since 1990-01-01.</summary>
        int DataPromocji { get; set; }
        byte DokumentBrutto { get; set; }
        int LiczOdWartosciKsiegowej { get; set; }
        int Przychod { get; set; }
        int UpustPrzychod { get; set; }
        int Magazyn { get; set; }
        int VATEksportowy { get; set; }
        int TypDopasowania { get; set; }
        string FrsSciezka { get; set; }
        int DokladnoscDwaMiejsca { get; set; }
        int IloscCenaWartosc { get; set; }
        int RabatOdCeny { get; set; }
        int SposobDostawy { get; set; }
        int FormaPlatnosci { get; set; }
        int TerminPlatnosci { get; set; }
        double KosztZakupu { get; set; }
        int NaliczanieOdCenybKGO { get; set; }
        int NumerKursuWaluty { get; set; }
        float LicznikKursuWaluty { get; set; }
        float MianownikKursuWaluty { get; set; }
        short NumerCenyPoczatkowej { get; set; }
        int OdwrotneObciazenie { get; set; }

        double RabatGlobalny { get; }
        double RabatFormyPlatnosci { get; }
        double CenaTowaru { get; }
        double CenaPoRabacie { get; }
        double StawkaVAT { get; }
        double RabatEfektywny { get; }
        double RabatPromocji { get; }
        double RabatKorekcyjny { get; }
        string WalutaTowaru { get; }
        string PromocjeInfo { get; }
        double WartoscKGO { get; }

        void ZerujPola(int tryb);
        void ZapiszObiekt(int tryb);
        void PrzeliczRabatGlobalny();
        void ZmienFormePlatnosci(short formaPlatnosci);
        void PrzeliczRabatPozycji();
        void ZmienWaluteTowaru(string waluta);
    }
}
