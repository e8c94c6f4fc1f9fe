// Own namespaces that files name only in `using` lines and that hold nothing they use.
namespace Common.Others { }
namespace Lanretor.Animation { }
namespace Lanretor.Asset { }
namespace Lanretor.Journal { }
namespace Lanretor.Leaderboards { }
namespace Lanretor.Objectives { }
namespace NorriZo { }
namespace NorriZo.Util { }
namespace STILL_FIGHTING_JUSTIN { }
