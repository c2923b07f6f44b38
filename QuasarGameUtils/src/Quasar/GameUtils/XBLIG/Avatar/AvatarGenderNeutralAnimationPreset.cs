namespace Quasar.GameUtils.XBLIG.Avatar
{
    /// <summary>
    /// The preset animations every avatar has, whatever its body: Avatar picks the male or female one.
    /// </summary>
    public enum AvatarGenderNeutralAnimationPreset
    {
        Angry,
        Celebrate,
        CheckHand,
        Clap,
        Confused,
        Cry,
        Laugh,
        LookAround,
        ShiftWeight,
        /// <summary>
        /// Stand0 to Stand7 are eight separate standing idles, each selectable on its own.
        /// </summary>
        Stand0,
        Stand1,
        Stand2,
        Stand3,
        Stand4,
        Stand5,
        Stand6,
        Stand7,
        Surpise,
        Wave,
        Yawn
    }
}
