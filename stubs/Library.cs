// Stand-in for the equipment framework's service locator (Cimetrix.Library): one service per pair.
namespace Cimetrix.Library
{
    public static class ServiceLocator<TInterface, TService> where TService : TInterface, new()
    {
        public static TService Service { get; } = new TService();
    }
}
