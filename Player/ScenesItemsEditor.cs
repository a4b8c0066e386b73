// The ItemsEditor scene as a blank placeholder built in code.
using StoreManeger;

namespace Player
{
    public static partial class Scenes
    {
        static void ItemsEditor()
        {
            var b = new SceneBuilder();
            Common(b);
            b.Script<global::ItemsEditor>();
            b.Fill();
            b.Wire();
        }
    }
}
