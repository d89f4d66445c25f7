using Zendelor.AddIn.DRID;

namespace Zendelor.AddIn
{
}
