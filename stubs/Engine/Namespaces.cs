// Stand-in for plug-in namespaces that src imports but uses nothing from (declared empty so the usings resolve).
namespace SimpleJSON { }
namespace GameDevWare.Serialization { }
namespace UnityEngine.EventSystems { }
namespace UnityEngine.SocialPlatforms { }
namespace Purchasing { }
namespace DG.Tweening.Plugins.Options { }
namespace GAF.Unity { }
namespace GAF.Scripts.CustomEvents { }
namespace GAF.Object { }
namespace GAF.Core.Base.Objects { }
namespace GAFInternal.Core { }
namespace Facebook.MiniJSON { }
namespace Sfs2X.Logging { }
namespace Sfs2X.Util { }
