// Stand-in for Prism 4 modularity: the entry point of a module.
namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
