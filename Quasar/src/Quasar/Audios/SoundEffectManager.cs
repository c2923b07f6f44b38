using System.IO;
using Microsoft.Xna.Framework.Audio;
using Quasar.Global;

namespace Quasar.Audios
{
    /// <summary>
    /// The sounds by name: Content/Sounds/&lt;name&gt;.wav when the file is there, else a short silence.
    /// Without a sound device there are no sounds, and the audios that would play them stay quiet.
    /// </summary>
    public static class SoundEffectManager
    {
        private static ResourceDictionary<SoundEffect> soundEffects = new ResourceDictionary<SoundEffect>(Load);

        public static ResourceDictionary<SoundEffect> SoundEffects { get { return soundEffects; } }

        private static SoundEffect Load(string name)
        {
            try
            {
                string file = Path.Combine(Engine.ContentManager.RootDirectory, "Sounds", name + ".wav");
                if (File.Exists(file))
                    return SoundEffect.FromFile(file);
                // A missing file gives 2205 zero 16-bit mono samples at 22050 Hz, which is a tenth
                // of a second of silence.
                return new SoundEffect(new byte[2205 * 2], 22050, AudioChannels.Mono);
            }
            catch (NoAudioHardwareException)
            {
                // Null stands for no sound device; audios built from it stay quiet.
                return null;
            }
        }
    }
}
