/*
 * Computes discounts through a COM discount component. Each method creates the component and an
 * ADODB connection by CLSID, opens the connection with the shared database connection string,
 * fills the component's fields for an order with element number 0, runs its recalculation and
 * reads the results. The header method returns two decimals and releases the component itself. The
 * item method returns the component, so the caller reads its results and owns it. In both, the
 * connection is closed in a finally block once the calculation ends.
 */
using CDN;
using CustomerPanel.Data.Repositories.Interfaces;
using System;
using System.Runtime.InteropServices;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Documents.Const.XL;

namespace CustomerPanel.Data.Repositories.Base
{
    public class DiscountRepositoryBase : IDiscountRepository
	{
		/// <summary>
		/// Returns a two-element array: index 0 is RabatGlobalny and index 1 is
		/// RabatFormyPlatnosci, both read after ZmienFormePlatnosci has run.
		/// </summary>
		public virtual decimal[] CalculateHeaderDiscount(int customerId, int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, string companyUnitPath, byte vatDirection)
		{
			var rabatGlobalny = (XLRabat)Activator.CreateInstance(Marshal.GetTypeFromCLSID(Guid.Parse("FF0624AC-277F-44BE-A028-23555C516F95")));
            rabatGlobalny.ZerujPola(0);
			var connection = (ADODB.Connection)Activator.CreateInstance(Marshal.GetTypeFromCLSID(Guid.Parse("00000514-0000-0010-8000-00AA006D2EA4")));
            // The provider prefix is prepended and the exact, case-sensitive substring
            // "Asynchronous Processing=true;" is removed; e.g. "Server=s;Asynchronous
            // Processing=true;Database=d" becomes "Provider=SQLOLEDB.1; Server=s;Database=d".
            connection.Open("Provider=SQLOLEDB.1; " + Database.ConnectionString.Replace("Asynchronous Processing=true;", String.Empty), null, null, -1);
            try
            {
                rabatGlobalny.PolaczenieFirmy = connection;
                rabatGlobalny.ElemTyp = (int)XlDocumentType.Order;
                rabatGlobalny.ElemNumer = 0;
                rabatGlobalny.ElemLp = 0;
                rabatGlobalny.GIDNumerKnt = customerId;
                // Both dates are whole seconds since 1990-01-01 in local time, truncated by the
                // int cast; one day after that date gives 86400. Each line reads DateTime.Now
                // separately, so the two values can differ by a second.
                rabatGlobalny.DataDokumentu = (int)(DateTime.Now - new DateTime(1990, 1, 1)).TotalSeconds;
                rabatGlobalny.DataPromocji = (int)(DateTime.Now - new DateTime(1990, 1, 1)).TotalSeconds;
                rabatGlobalny.DokumentBrutto = vatDirection;
                rabatGlobalny.LiczOdWartosciKsiegowej = 0;
                rabatGlobalny.Przychod = 0;
                rabatGlobalny.UpustPrzychod = 0;
                rabatGlobalny.VATEksportowy = vatExport;
                rabatGlobalny.FrsSciezka = companyUnitPath;
                rabatGlobalny.SposobDostawy = deliveryMethodId;
                // The real paymentFormId is not assigned here; it is applied only after
                // PrzeliczRabatGlobalny, through ZmienFormePlatnosci, and the returned
                // RabatFormyPlatnosci is read after that call.
                rabatGlobalny.FormaPlatnosci = -32000;
                rabatGlobalny.TerminPlatnosci = paymentDate;
                // ZapiszObiekt runs after every input field is assigned and before
                // PrzeliczRabatGlobalny.
                rabatGlobalny.ZapiszObiekt(0);
                rabatGlobalny.PrzeliczRabatGlobalny();
                rabatGlobalny.ZmienFormePlatnosci(paymentFormId);
                var headerDiscounts = new[] { Convert.ToDecimal(rabatGlobalny.RabatGlobalny), Convert.ToDecimal(rabatGlobalny.RabatFormyPlatnosci) };
                return headerDiscounts;
            }
            finally
            {
                // The connection is closed and the COM object released also when the component throws.
                connection.Close();
                Marshal.ReleaseComObject(rabatGlobalny);
            }
        }

		/// <summary>
		/// Unlike the header method, the component is returned without being released, and the
		/// caller reads its results. It is returned only if the calculation does not throw.
		/// </summary>
		public virtual XLRabat CalculateItemDiscount(int customerId, int articleId, double quantity, string currency, short basePriceNo, int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, double purchasePrice, string companyUnitPath, int priceWithoutKgo, int warehouseId, int reverseCharge, byte vatDirection, int precision, int quantityPriceValue, int priceCalculatedDiscount, int calculateFromAccountantValues, int revenue, int discountRevenue)
		{
			var rabat = (XLRabat)Activator.CreateInstance(Marshal.GetTypeFromCLSID(Guid.Parse("FF0624AC-277F-44BE-A028-23555C516F95")));
            rabat.ZerujPola(0);
            var connection = (ADODB.Connection)Activator.CreateInstance(Marshal.GetTypeFromCLSID(Guid.Parse("00000514-0000-0010-8000-00AA006D2EA4")));
            connection.Open("Provider=SQLOLEDB.1; " + Database.ConnectionString.Replace("Asynchronous Processing=true;", String.Empty), null, null, -1);
            try
            {
                rabat.PolaczenieFirmy = connection;
                rabat.ElemTyp = (int)XlDocumentType.Order;
                rabat.ElemNumer = 0;
                rabat.ElemLp = 0;
                rabat.GIDNumerKnt = customerId;
                rabat.GIDNumerTwr = articleId;
                rabat.Ilosc = quantity;
                rabat.DataDokumentu = (int)(DateTime.Now - new DateTime(1990, 1, 1)).TotalSeconds;
                rabat.DataPromocji = (int)(DateTime.Now - new DateTime(1990, 1, 1)).TotalSeconds;
                rabat.DokumentBrutto = vatDirection;
                rabat.LiczOdWartosciKsiegowej = calculateFromAccountantValues;
                rabat.Przychod = revenue;
                rabat.UpustPrzychod = discountRevenue;
                // A warehouseId of 0 is passed as -1; any other value goes through unchanged.
                rabat.Magazyn = warehouseId == 0 ? -1 : warehouseId;
                rabat.VATEksportowy = vatExport;
                rabat.TypDopasowania = 2;
                rabat.FrsSciezka = companyUnitPath;
                rabat.DokladnoscDwaMiejsca = precision;
                rabat.IloscCenaWartosc = quantityPriceValue;
                rabat.RabatOdCeny = priceCalculatedDiscount;
                rabat.SposobDostawy = deliveryMethodId;
                rabat.FormaPlatnosci = paymentFormId;
                rabat.TerminPlatnosci = paymentDate;
                // The cost is the unit purchase price times the quantity, e.g. 2.5 × 4 = 10.
                rabat.KosztZakupu = purchasePrice * quantity;
                // bez Kgo
                rabat.NaliczanieOdCenybKGO = priceWithoutKgo;
                rabat.NumerKursuWaluty = 0;
                rabat.LicznikKursuWaluty = -32000f;
                rabat.MianownikKursuWaluty = -32000f;
                rabat.NumerCenyPoczatkowej = basePriceNo;
                rabat.OdwrotneObciazenie = reverseCharge;
                rabat.PrzeliczRabatPozycji();
                // ZmienWaluteTowaru runs after PrzeliczRabatPozycji, so the currency is applied to
                // the already recalculated item.
                rabat.ZmienWaluteTowaru(currency);
            }
            finally
            {
                // Closed also when the component throws.
                connection.Close();
            }
            return rabat;
        }
	}
}
