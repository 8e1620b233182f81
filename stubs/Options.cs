// Stand-in for DOTween's options namespace (DG.Tweening.Plugins.Options), which Game.cs names in a using.
namespace DG.Tweening.Plugins.Options;

public struct FloatOptions { }
