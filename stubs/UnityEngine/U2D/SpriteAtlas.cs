// Stand-in for the Unity engine's sprite atlas: every sprite asked for is a blank placeholder
// with the name asked.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public int spriteCount { get { return 0; } }
        public bool CanBindTo(Sprite sprite) { return true; }
        public Sprite GetSprite(string name) { return Sprite.Placeholder(name); }
        public int GetSprites(Sprite[] sprites) { return 0; }
    }
}
