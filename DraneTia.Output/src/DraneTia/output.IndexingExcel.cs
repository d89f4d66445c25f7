using IPSxCore;
using IDRSNET;
using System.Windows.Controls;
using IPSxCore.Extensions;
using IdrsProcessing;

namespace DraneTia
{
}
