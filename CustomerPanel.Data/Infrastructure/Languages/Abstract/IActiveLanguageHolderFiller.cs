/*
 * Fills the active language holder through one asynchronous call that returns nothing.
 */
using System.Threading.Tasks;

namespace CustomerPanel.Data.Infrastructure.Languages.Abstract
{
    public interface IActiveLanguageHolderFiller
    {
        Task FillActiveLanguageHolder();
    }
}
