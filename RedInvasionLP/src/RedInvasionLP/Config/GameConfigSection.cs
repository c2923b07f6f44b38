/*
 * Writes the camera mode to the "camera" attribute of the "Game" config element and reads it back
 * from there.
 */
using System;
using System.Xml.Linq;
using Quasar.GameUtils.Config;
using Quasar.Global;
using RedInvasionLP.Items.Game;

namespace RedInvasionLP.Config
{
    /// <summary>
    /// The settings of the game itself: the camera mode.
    /// </summary>
    class GameConfigSection : ConfigItem
    {
        public GameCamera.CameraModes CameraMode { get; set; }

        public override string Name { get { return "Game"; } }

        public override void ToXml(XElement element)
        {
            // SetAttributeValue stores the enum's name, which Enum.TryParse in FromXml turns back
            // into the same mode.
            element.SetAttributeValue("camera", CameraMode);
        }

        public override void FromXml(XElement element)
        {
            GameCamera.CameraModes mode;
            // A value that does not parse leaves CameraMode as it was.
            if (Enum.TryParse(element.GetAttribute("camera"), out mode))
                CameraMode = mode;
        }
    }
}
