// Namespaces that Api.cs names in a using line; no type of theirs is used here.
namespace Nordemex.Core.Activity { }
namespace Nordemex.Core.Environment { }
namespace Nordemex.Core.Format { }
namespace Nordemex.Core.RemoteTask { }
