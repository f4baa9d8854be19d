using System.Web.Http;

namespace CustomerPanel.Controllers
{
    public partial class CartsApiController : ApiController
    {
    }
}
