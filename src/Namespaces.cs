// Namespaces that the game's files import and whose types are all in the global namespace here.
namespace Soldiers { }
namespace AssemblyCSharp { }
namespace Micro { }
namespace Assets.Code.Managers { }
namespace Assets.Code.Gameplay.SpritesManagement { }
namespace Assets.Code.ToolBox.Loggers.Networks { }
namespace Assets.Beldevan.Visual { }
namespace Assets.Beldevan.Platform.Context { }
namespace Assets.Scripts.Gameplay.Skill { }
namespace UnityEngine.UI { }
namespace GameTypes { }
