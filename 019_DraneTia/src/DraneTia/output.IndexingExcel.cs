using IPSxCore;
using IDRSNET;
using System.Windows.Controls;
using IPSxCore.Extensions;
using CDI.IKVT.Contracts;
using DraneTia.IdrsProcessing;

namespace DraneTia
{
}
