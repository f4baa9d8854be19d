/*
 * Imports cart lines from an uploaded CSV stream into one of the customer's numbered carts. The
 * parser turns the stream into lines, and each line becomes an ImportFromCsvAction whose state
 * decides which later step touches it. Product and unit lookups for all lines are batched into one
 * repository call. A cart header is created only when at least one line is ready to add. The
 * response gathers the per-line warnings and errors.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Concrete
{
    using System.Configuration;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.Generic;

    using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Abstract;
    using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Const;
    using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Const;
    using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete;
    using System.IO;
    using CustomerPanel.Data.Repositories.Interfaces;
    using CustomerPanel.Data.DatabaseAdditionalTypes;
    using Insight.Database;

    public class CartImporter : ICartImporter
    {
        private readonly ICsvParser _csvParser;

        private readonly IItemsRepository _itemsRepository;

        private readonly ICartRepository _cartRepository;


        public CartImporter(ICsvParser csvParser, IItemsRepository itemsRepository, ICartRepository cartRepository)
        {
            _csvParser = csvParser;
            _itemsRepository = itemsRepository;
            _cartRepository = cartRepository;
        }

        public async Task<ImportFromFileStreamResponse> ImportFromFileStream(Stream fileStream, int cartId,
            int languageId, int customerId, int contactId)
        {

            // A missing CartCount setting converts to 0, so every cart id is then rejected; a
            // non-numeric value throws FormatException.
            int cartCount = System.Convert.ToInt32(ConfigurationManager.AppSettings["CartCount"]);
            if (cartId > cartCount)
            {
                throw new System.InvalidOperationException(
                    $"Import cart from fileStream CartId greater than CartCount. CartId={cartId}, CartCount={cartCount}");
            }

            // Together the two checks allow only 1..CartCount, and both run before the stream is
            // read.
            if (cartId < 1)
            {
                throw new System.InvalidOperationException(
                    $"Import cart from fileStream CartId lower than 1. CartId={cartId}, CartCount={cartCount}");
            }

            var parserResponse = _csvParser.Parse(fileStream);
            if (parserResponse.CsvParserResponseEnum != CsvParserResponseEnum.Ok)
            {
                return new ImportFromFileStreamResponse(parserResponse.CsvParserResponseEnum);
            }

            // One action per parsed line, kept in file order. ToList matters because the later
            // loops filter these same action objects by their changing state; a lazy Select would
            // create fresh actions on every pass.
            IList<ImportFromCsvAction> importActions = parserResponse.ParsedLines.Select(parsedLine =>
            {
                return new ImportFromCsvAction(parsedLine);
            }).ToList();



            foreach (var importAction in importActions.Where(x => x.ImportActionCurrentState == ImportActionCurrentState.LineParsed))
            {
                importAction.FindProducts();
            }

            // Units and product ids are collected from every found line, so the repository is
            // queried once for the whole file.
            List<ProductIdWithUnit> productsIdWithUnit = importActions
                .Where(action => action.ImportActionCurrentState == ImportActionCurrentState.ProductsFound)
                .SelectMany(action => action.PrepareProductIdWithUnit()).ToList();

            List<int> productIds = importActions
                .Where(x => x.ImportActionCurrentState == ImportActionCurrentState.ProductsFound)
                .SelectMany(x => x.PrepareProductsId()).ToList();


            var repositoryResponse =
                await _itemsRepository.GetUnitsIdAndCheckProductAvailability(productsIdWithUnit, languageId, productIds, customerId, contactId);

            foreach (var importAction in importActions.Where(x =>
                x.ImportActionCurrentState == ImportActionCurrentState.ProductsFound))
            {
                importAction.ParseUnitInformation(repositoryResponse.UnitResults);
            }

            // The filter is applied again after the unit step, so actions that left ProductsFound
            // while reading units are not checked for availability.
            foreach (var importAction in importActions.Where(x =>
                x.ImportActionCurrentState == ImportActionCurrentState.ProductsFound))
            {
                importAction.ParseProductAvailability(repositoryResponse.ProductAvailabilityResult);
            }

            // When no line is ready, the method returns before any cart header is written, and the
            // response reports that nothing was imported.
            if (importActions.All(x => x.ImportActionCurrentState != ImportActionCurrentState.AtLeastOneProductReadyToAddToCart))
            {
                return ImportFromFileStreamResponse(importActions, false);
            }

            // The header is created once and shared by every action executed below.
            Results<object> addCartHeaderSet = await _cartRepository.AddCartHeader(customerId, contactId, (byte)cartId, null, null);

            foreach (var importAction in importActions.Where(x =>
                x.ImportActionCurrentState == ImportActionCurrentState.AtLeastOneProductReadyToAddToCart))
            {
                // Actions run one after another, each awaited before the next starts.
                await importAction.Execute(_cartRepository, addCartHeaderSet, cartId, customerId, contactId, languageId);
            }

            return ImportFromFileStreamResponse(importActions);
        }

        /// <summary>
        /// Builds the response from every action's summary, skipping nulls; when
        /// atLeastOneProductImported is given, it replaces the computed import flag.
        /// </summary>
        private static ImportFromFileStreamResponse ImportFromFileStreamResponse(
            IList<ImportFromCsvAction> importActions, bool? atLeastOneProductImported = null)
        {
            IList<LineWarningsEndErrors> formatResult = importActions
                .Select(importAction => importAction.PrepareWarnigsAndError()).Where(summary => summary != null)
                .ToList();
            // Imported is true when any action reached AtLeastOneProductAddedToCart. The error
            // flag is set by any line error other than Empty, or by any product whose final state
            // is not ImportDone. The warning flag is set by any line with at least one warning.
            return new ImportFromFileStreamResponse(formatResult,
                atLeastOneProductImported ?? importActions.Any(x => x.ImportActionCurrentState == ImportActionCurrentState.AtLeastOneProductAddedToCart),
                formatResult.Any(x => x.LineError != LineErrorEnum.Empty ||
                                      x.ProductLineFinalStates.Any(y =>
                                          y.FinalState != ProductFinalEnum.ImportDone)), formatResult.Any(x => x.LineWarnings.Count > 0));
        }
    }
}
