using System.Xml.Linq;
using Quasar.Global;
using Quasar.Input;

namespace Quasar.GameUtils.Config
{
    /// <summary>
    /// The settings every game has: the sound and music volumes and the controller's vibration. They live where
    /// the engine uses them (Audio, Gamepad); this section reads them into the file and back.
    /// </summary>
    public class GeneralConfigSection : ConfigItem
    {
        /// <summary>
        /// The volumes given are the defaults. They are set on the engine at once, and Load
        /// overwrites them with the file's values.
        /// </summary>
        public GeneralConfigSection(float soundVolume, float musicVolume)
        {
            Quasar.Audio.SoundVolume = soundVolume;
            Quasar.Audio.MusicVolume = musicVolume;
        }

        public override string Name { get { return "General"; } }

        /// <summary>
        /// Kept on Gamepad, not in this section, so setting it here changes the engine at once.
        /// </summary>
        public bool VibrationEnabled { get { return Gamepad.VibrationEnabled; } set { Gamepad.VibrationEnabled = value; } }

        public override void ToXml(XElement element)
        {
            // Invariant culture, so a file written under one locale parses under another (0.5, not
            // 0,5).
            element.SetAttributeValue("sound", Quasar.Audio.SoundVolume.ToString(System.Globalization.CultureInfo.InvariantCulture));
            element.SetAttributeValue("music", Quasar.Audio.MusicVolume.ToString(System.Globalization.CultureInfo.InvariantCulture));
            element.SetAttributeValue("vibration", Gamepad.VibrationEnabled);
        }

        public override void FromXml(XElement element)
        {
            // float.Parse throws on a malformed value, which ends ConfigFile.Load for the items
            // after this one.
            Quasar.Audio.SoundVolume = float.Parse(element.GetAttribute("sound"), System.Globalization.CultureInfo.InvariantCulture);
            Quasar.Audio.MusicVolume = float.Parse(element.GetAttribute("music"), System.Globalization.CultureInfo.InvariantCulture);
            Gamepad.VibrationEnabled = element.ParseBoolAttribute("vibration", true);
        }
    }
}
