// Stand-in for the .NET Framework's System.AddIn.Contract (absent from Mono): the contract type of the
// arguments a VSTA host passes to an add-in's entry class. The add-ins only hand it to their base class.
namespace System.AddIn.Contract.Collections
{
    public interface IRemoteArgumentArrayContract
    {
    }
}
