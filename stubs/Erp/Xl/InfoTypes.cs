// Stand-in for the ERP XL API (cdn_api): the info types passed to its functions (API version 20182). They are classes,
// so fields that a function fills in are read from the same object after the call.
namespace cdn_api
{
    public class XLLoginInfo_20182
    {
        public int Wersja;
        public int TrybWsadowy;
        public int UtworzWlasnaSesje;
        public int Winieta;
        public string OpeIdent;
        public string OpeHaslo;
        public string Baza;
        public string SerwerKlucza;
        public string ProgramID;
        public string PlikLog;
    }

    public class XLWydrukInfo_20182
    {
        public int Wersja;
        public int Zrodlo;
        public int Format;
        public int Wydruk;
        public int Kontekst;
        public int Urzadzenie;
        public int Procedura;
        public int ObiTyp;
        public int ObiNumer;
        public int DrukujDoPliku;
        public string FiltrSQL;
        public string PlikDocelowy;
        public string Komunikat;
    }

    public class XLAtrybutInfo_20182
    {
        public int Wersja;
        public int GIDTyp;
        public int GIDNumer;
        public int GIDLp;
        public string Klasa;
        public string Wartosc;
    }

    public class XLDokumentZamNagInfo_20182
    {
        public int Wersja;
        public int Tryb;
        public int Typ;
        public int IgnorujRodzajKnt;
        public int KntTyp;
        public int KntFirma;
        public int KntNumer;
        public int KnDTyp;
        public int KnDNumer;
        public int KnPTyp;
        public int KnPNumer;
        public int AdwTyp;
        public int AdwNumer;
        public string Opis;
        public string SposobDst;
        public int RealWCalosci;
        public int DataRealizacji;
        public int TerminPlatnosci;
        public int RezerwujZasoby;
        public int RabatyOdCenyBezKGO;
        public int MagTyp;
        public int MagFirma;
        public int MagNumer;
        public string FlagaNB;
        public int ExpoNorm;
        public string DokumentObcy;
        public string ZamSeria;
        public string OpeIdentM;
        public int OpeFirmaM;
        public int RezerwacjeNaNiepotwierdzonym;
        public int WspolnaWaluta;
        public string Waluta;
        public int FormaPl;
        public int GIDTyp;
        public int GIDNumer;
        public int GIDLp;
    }

    public class XLDokumentZamElemInfo_20182
    {
        public int Wersja;
        public string Ilosc;
        public string CenaKatalogowa;
        public string CenaOferowana;
        public string Wartosc;
        public string Rabat;
        public int RabatReq;
        public string Waluta;
        public int TwrTyp;
        public int TwrNumer;
        public string JmZ;
        public int JmFormat;
        public int TypJm;
        public int PrzeliczM;
        public int PrzeliczL;
        public int CChTyp;
        public int CChNumer;
        public string Cecha;
        public string Opis;
        public int RezMagPulpitKnt;
        public int GIDTyp;
        public int GIDNumer;
        public int GIDLp;
    }

    public class XLZamkniecieDokumentuZamInfo_20182
    {
        public int Wersja;
        public int TrybZamkniecia;
    }
}
