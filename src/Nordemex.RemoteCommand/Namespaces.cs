// Namespaces that some files of this folder name in a using line; no type of theirs is used here.
namespace Nordemex.Core.Shell { }
namespace Nordemex.Core.Generation.Log { }
namespace Nordemex.Core.Data.Module.Def { }
