// Stand-in for Prism 4 modularity: the entry point of a module, and the catalog that lists the
// modules by assembly-qualified type, in load order (the name is not kept).
namespace Microsoft.Practices.Prism.Modularity
{
    using System.Collections.Generic;

    public interface IModule
    {
        void Initialize();
    }

    public class ModuleInfo
    {
        public ModuleInfo(string name, string type)
        {
            ModuleType = type;
        }

        public string ModuleType { get; }
    }

    public class ModuleCatalog
    {
        private readonly List<ModuleInfo> _modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => _modules;

        public ModuleCatalog AddModule(ModuleInfo moduleInfo)
        {
            _modules.Add(moduleInfo);
            return this;
        }
    }
}
