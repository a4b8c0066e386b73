// The Supermarket scene as a blank placeholder built in code.
using StoreManeger;
using NexusCharacterSystem;

namespace Player
{
    public static partial class Scenes
    {
        static void Supermarket()
        {
            var b = new SceneBuilder();
            Common(b);
            b.Script<ChargeStore>();
            b.Fill();
            b.Wire();
        }
    }
}
