/*
 * Adapts an Avatar to the Behavior update hook: each DoUpdate call ignores its element and
 * advances the wrapped avatar once.
 */
using Quasar.GameUtils.Actions;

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
