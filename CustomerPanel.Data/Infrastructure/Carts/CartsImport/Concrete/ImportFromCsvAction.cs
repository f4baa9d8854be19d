/*
 * Carries one parsed CSV line through a cart import and records its progress in
 * ImportActionCurrentState. The constructor marks the line LineParsed or ParseError. FindProducts
 * then searches by code and creates one ProductToImport per hit. The caller feeds unit data to
 * ParseUnitInformation, keyed by PrepareProductIdWithUnit, and availability data to
 * ParseProductAvailability, keyed by PrepareProductsId. Execute then adds the products to the
 * cart. Each step handles only products in one particular state, so the calls must come in this
 * order, and PrepareWarnigsAndError turns the final line and product states into a report, or null
 * when there is nothing to report.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Concrete
{
    public class ImportFromCsvAction
    {
        /// <summary>
        /// Any parser result other than Ok gives ParseError, so FindProducts will refuse the line
        /// and only PrepareWarnigsAndError is useful for it.
        /// </summary>
        public ImportFromCsvAction(Response.Concrete.ParsedLineOutput parsedLine)
        {
            ParsedLineOutput = parsedLine;
            ImportActionCurrentState = ParsedLineOutput.ParserResultEnum != Response.Const.ParserResultEnum.Ok
                ? Const.ImportActionCurrentState.ParseError
                : Const.ImportActionCurrentState.LineParsed;
        }

        public Response.Concrete.ParsedLineOutput ParsedLineOutput { get; private set; }

        public Const.ImportActionCurrentState ImportActionCurrentState { get; private set; }

        /// <summary>
        /// Only FindProducts fills this list, with one entry per search hit; every later step walks
        /// it and checks each product's own state.
        /// </summary>
        private readonly System.Collections.Generic.List<ProductToImport> _productsToImport = new System.Collections.Generic.List<ProductToImport>();

        public void FindProducts()
        {
            // Searching is allowed only from LineParsed. A second call finds ProductsFound or
            // ProductsNotFound and throws, so products are never added twice.
            if (ImportActionCurrentState != Const.ImportActionCurrentState.LineParsed)
            {
                throw new InvalidOperationException("Action need to be in \"LineParsed\" state!");
            }

            // The total count and full-list flag returned by the search are not used here; only
            // the returned hits matter.
            var foundProducts = Helpers.FilterHelper.SearchLucene(ParsedLineOutput.Code, IndexServiceInterface.Category.ProductsByCode, out int totalProductsIndex, out bool fullListOfProductsIndex);

            // With zero hits the line stops here: the state becomes ProductsNotFound and the list
            // stays empty.
            if (foundProducts.Count == 0)
            {
                ImportActionCurrentState = Const.ImportActionCurrentState.ProductsNotFound;
                return;
            }

            foreach (var foundProduct in foundProducts)
            {
                // Every hit gets the line's unit, so a code that matches three products gives
                // three entries sharing one unit.
                _productsToImport.Add(new ProductToImport(foundProduct.ResultId, ParsedLineOutput.Unit));
            }

            ImportActionCurrentState = Const.ImportActionCurrentState.ProductsFound;
        }

        public System.Collections.Generic.List<DatabaseAdditionalTypes.ProductIdWithUnit>
            PrepareProductIdWithUnit()
        {
            // Builds the keys for the unit lookup, turning a null unit into an empty string. For
            // example, products 5 and 7 on a line with no unit give the keys (5, "") and (7, "").
            var result = new System.Collections.Generic.List<DatabaseAdditionalTypes.ProductIdWithUnit>();

            foreach (var product in _productsToImport)
            {
                result.Add(new DatabaseAdditionalTypes.ProductIdWithUnit(product.ProductId,
                    ParsedLineOutput.Unit == null ? string.Empty : ParsedLineOutput.Unit));
            }

            return result;
        }

        /// <summary>
        /// Ids for the availability lookup, in list order; Select keeps duplicates if the search
        /// returned any.
        /// </summary>
        public System.Collections.Generic.IList<int> PrepareProductsId()
        {
            return _productsToImport.Select(x => x.ProductId).ToList();
        }

        /// <summary>
        /// Only products still in ProductFound receive the dictionary; products in any other state
        /// are skipped without a record.
        /// </summary>
        public void ParseUnitInformation(
            System.Collections.Generic.IReadOnlyDictionary<DatabaseAdditionalTypes.ProductIdWithUnit, int?> unitInformation)
        {
            foreach (var product in _productsToImport)
            {
                if (product.ProductToImportState == Const.ProductToImportState.ProductFound)
                {
                    product.ProcessUnitInformation(unitInformation);
                    continue;
                }

                // nie interesuje nas co brakuje!
            }
        }

        /// <summary>
        /// Only products in ProductWithUnitFound get availability data. Afterwards the line becomes
        /// AtLeastOneProductReadyToAddToCart if any product reached ReadyToImport, and otherwise
        /// ProductsUnavailableOrUnableToFoundUnit, which is also the result when the list is empty.
        /// </summary>
        public void ParseProductAvailability(System.Collections.Generic.IReadOnlyDictionary<int, bool> productInformation)
        {
            foreach (var product in _productsToImport)
            {
                if (product.ProductToImportState == Const.ProductToImportState.ProductWithUnitFound)
                {
                    product.ProcessProductAvailableInformation(productInformation);
                }

                // nie interesuje nas co brakuje!
            }

            // jeżeli ktoś jest gotów to mamy update

            ImportActionCurrentState = _productsToImport.Any(x =>
                    x.ProductToImportState == Const.ProductToImportState.ReadyToImport)
                ? Const.ImportActionCurrentState.AtLeastOneProductReadyToAddToCart
                : Const.ImportActionCurrentState.ProductsUnavailableOrUnableToFoundUnit;
        }

        /// <summary>
        /// Adds every ReadyToImport product to the cart with the line's quantity. The line then
        /// becomes AtLeastOneProductAddedToCart if any product reached ImportDone, and otherwise
        /// ProductsToCartAddFailed.
        /// </summary>
        public async Task Execute(Repositories.Interfaces.ICartRepository cartRepository, Insight.Database.Results<object> headerResultSet, int cartId, int customerId, int contactId, int languageId)
        {
            // Each AddToCart is awaited before the next one starts, so products are added one at a
            // time in list order.
            foreach (var product in _productsToImport.Where(x => x.ProductToImportState == Const.ProductToImportState.ReadyToImport))
            {
                // dodajemy produkt do koszyka!
                await product.AddToCart(cartRepository, headerResultSet, cartId, customerId, contactId, ParsedLineOutput.Quantity, languageId);

            }

            // jeżeli tu jesteśmy to jesteśmy gotowi na to by sprawdzić co nie wyszło i wysłać na stronke

            ImportActionCurrentState = _productsToImport.Any(x =>
                    x.ProductToImportState == Const.ProductToImportState.ImportDone)
                ? Const.ImportActionCurrentState.AtLeastOneProductAddedToCart
                : Const.ImportActionCurrentState.ProductsToCartAddFailed;
        }

        /// <summary>
        /// Builds the report for this line from the parser result, the parser's warning flags and
        /// each product's final state.
        /// </summary>
        public Response.Concrete.LineWarningsEndErrors PrepareWarnigsAndError()
        {
            switch (ParsedLineOutput.ParserResultEnum)
            {
                // The three parser failures share one shape: no code, no unit, no warnings and no
                // products, with only the error value differing.
                case Response.Const.ParserResultEnum.CodeEmpty:
                    return new Response.Concrete.LineWarningsEndErrors(ParsedLineOutput.LineNumber, null, null,
                        new System.Collections.Generic.List<Response.Const.LineWarningEnum>(),
                        Response.Const.LineErrorEnum.CodeEmpty,
                        new System.Collections.Generic.List<Response.Concrete.ProductInLineFinalState>());
                case Response.Const.ParserResultEnum.LineEmpty:
                    return new Response.Concrete.LineWarningsEndErrors(ParsedLineOutput.LineNumber, null, null,
                        new System.Collections.Generic.List<Response.Const.LineWarningEnum>(),
                        Response.Const.LineErrorEnum.LineEmpty,
                        new System.Collections.Generic.List<Response.Concrete.ProductInLineFinalState>());
                case Response.Const.ParserResultEnum.CouldNotParseQuantity:
                    return new Response.Concrete.LineWarningsEndErrors(ParsedLineOutput.LineNumber, null, null,
                        new System.Collections.Generic.List<Response.Const.LineWarningEnum>(),
                        Response.Const.LineErrorEnum.CouldNotParseQuantity,
                        new System.Collections.Generic.List<Response.Concrete.ProductInLineFinalState>());
                case Response.Const.ParserResultEnum.Ok:
                {
                    // Warnings from the parser flags are collected first, and some branches below
                    // discard them.
                    System.Collections.Generic.IList<Response.Const.LineWarningEnum> warnings = new System.Collections.Generic.List<Response.Const.LineWarningEnum>();

                    if (ParsedLineOutput.QuantityWarning)
                    {
                        warnings.Add(Response.Const.LineWarningEnum.QuantityWarning);
                    }

                    if (ParsedLineOutput.UnitWarning)
                    {
                        warnings.Add(Response.Const.LineWarningEnum.UnitWarning);
                    }

                    // This branch returns an empty warnings list, so any quantity or unit warning
                    // collected above is dropped from the report.
                    if (ImportActionCurrentState == Const.ImportActionCurrentState.ProductsNotFound)
                    {
                        // to koniec nie tracimy czasu z dalszym rozwojem sprawy.
                        return new Response.Concrete.LineWarningsEndErrors(ParsedLineOutput.LineNumber, ParsedLineOutput.Code, ParsedLineOutput.Unit,
                            new System.Collections.Generic.List<Response.Const.LineWarningEnum>(),
                            Response.Const.LineErrorEnum.ProductNotFound,
                            new System.Collections.Generic.List<Response.Concrete.ProductInLineFinalState>());
                    }

                    // When there are several matches, the report carries MoreThanOneProductFound
                    // and one final state per product, and the line error stays Empty. For
                    // example, two matches where one is ImportDone and one is UnableToFoundUnit
                    // give two entries.
                    if (_productsToImport.Count > 1)
                    {
                        warnings.Add(Response.Const.LineWarningEnum.MoreThanOneProductFound);

                        // jest wiecej produktów, czyli produkt na liście produktów jakoś nie zadział...
                        var result = new System.Collections.Generic.List<Response.Concrete.ProductInLineFinalState>();

                        foreach (var product in _productsToImport)
                        {
                            // Only four final states are mapped. A product left in an earlier
                            // state, such as ProductFound or ReadyToImport because a step was not
                            // run, throws ArgumentOutOfRangeException.
                            switch (product.ProductToImportState)
                            {
                                case Const.ProductToImportState.UnableToFoundUnit:
                                    result.Add(new Response.Concrete.ProductInLineFinalState(
                                        product.ProductId, Response.Const.ProductFinalEnum.UnitNotFound));
                                    break;
                                case Const.ProductToImportState.ProductUnableToImport:
                                    result.Add(new Response.Concrete.ProductInLineFinalState(
                                        product.ProductId, Response.Const.ProductFinalEnum.UnableToImportProduct));
                                    break;
                                case Const.ProductToImportState.ImportError:
                                    result.Add(new Response.Concrete.ProductInLineFinalState(
                                        product.ProductId, Response.Const.ProductFinalEnum.ImportError));
                                    break;
                                case Const.ProductToImportState.ImportDone:
                                    result.Add(new Response.Concrete.ProductInLineFinalState(
                                        product.ProductId, Response.Const.ProductFinalEnum.ImportDone));
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }

                        return new Response.Concrete.LineWarningsEndErrors(ParsedLineOutput.LineNumber, ParsedLineOutput.Code, ParsedLineOutput.Unit,
                            warnings,
                            Response.Const.LineErrorEnum.Empty,
                            result);
                    }

                    // First throws on an empty list, so FindProducts must have run for an Ok line.
                    // At this point the list holds exactly one product.
                    var singleProduct = _productsToImport.First();

                    // If the single product fails, the report has an empty warnings list and the
                    // failure appears only in the product list, with the line error left Empty.
                    switch (singleProduct.ProductToImportState)
                    {
                        case Const.ProductToImportState.UnableToFoundUnit:
                            return new Response.Concrete.LineWarningsEndErrors(ParsedLineOutput.LineNumber,
                                ParsedLineOutput.Code, ParsedLineOutput.Unit,
                                new System.Collections.Generic.List<Response.Const.LineWarningEnum>(),
                                Response.Const.LineErrorEnum.Empty,
                                new System.Collections.Generic.List<Response.Concrete.ProductInLineFinalState>
                                {new Response.Concrete.ProductInLineFinalState(singleProduct.ProductId, Response.Const.ProductFinalEnum.UnitNotFound)});
                        case Const.ProductToImportState.ProductUnableToImport:
                            return new Response.Concrete.LineWarningsEndErrors(ParsedLineOutput.LineNumber,
                                ParsedLineOutput.Code, ParsedLineOutput.Unit,
                                new System.Collections.Generic.List<Response.Const.LineWarningEnum>(),
                                Response.Const.LineErrorEnum.Empty,
                                new System.Collections.Generic.List<Response.Concrete.ProductInLineFinalState>
                                {new Response.Concrete.ProductInLineFinalState(singleProduct.ProductId, Response.Const.ProductFinalEnum.UnableToImportProduct)});
                        case Const.ProductToImportState.ImportError:
                            return new Response.Concrete.LineWarningsEndErrors(ParsedLineOutput.LineNumber,
                                ParsedLineOutput.Code, ParsedLineOutput.Unit,
                                new System.Collections.Generic.List<Response.Const.LineWarningEnum>(),
                                Response.Const.LineErrorEnum.Empty,
                                new System.Collections.Generic.List<Response.Concrete.ProductInLineFinalState>
                                {new Response.Concrete.ProductInLineFinalState(singleProduct.ProductId, Response.Const.ProductFinalEnum.ImportError)});
                        case Const.ProductToImportState.ImportDone:
                            // A clean success with no warnings returns null, which tells the
                            // caller there is nothing to report; callers must handle null.
                            if (warnings.Count == 0)
                            {
                                return null;
                            }

                            // A success with warnings reports only the warnings, with an empty
                            // product list.
                            return new Response.Concrete.LineWarningsEndErrors(ParsedLineOutput.LineNumber,
                                ParsedLineOutput.Code, ParsedLineOutput.Unit,
                                warnings,
                                Response.Const.LineErrorEnum.Empty,
                                new System.Collections.Generic.List<Response.Concrete.ProductInLineFinalState>());
                        // Any other single-product state throws, so every pipeline step must have
                        // run before this is called.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                // A parser result not handled above also throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
