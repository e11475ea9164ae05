// Namespaces that only `using` lines name.
namespace Kernel { }
namespace Message { }
