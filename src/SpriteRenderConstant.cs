/// <summary>
/// Sorting order shared by the effect sprites that Bomb and Collision create.
/// </summary>
public class SpriteRenderConstant {
    public static int vfxSortingOrder = 4;
}
