// Stand-in for the ERP Altum API (namespace Comarch.B2.Accounting.Interfaces.Presentation): the accounting services
// the panel gets from Locator.GetService<T>().
namespace Comarch.B2.Accounting.Interfaces.Presentation
{
    public interface IVatParametersService
    {
    }
}
