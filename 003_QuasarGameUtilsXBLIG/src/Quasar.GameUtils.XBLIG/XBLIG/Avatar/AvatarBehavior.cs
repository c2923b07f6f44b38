using Quasar.GameUtils.Actions;
using Microsoft.Xna.Framework.Avatar;

namespace Quasar.GameUtils.XBLIG.Avatar
{
    public class AvatarBehavior : Behavior
    {
        Avatar avatar;

        public AvatarBehavior(Avatar avatar)
        {
            this.avatar = avatar;
        }

        public override void DoUpdate(Element element)
        {
            avatar.Update();
        }
    }
}
