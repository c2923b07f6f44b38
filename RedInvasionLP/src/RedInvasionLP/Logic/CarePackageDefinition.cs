/*
 * Adds an editor-facing Desc property that summarizes a care package definition as its type and
 * drop time.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using RedInvasionLP.Items.Game;
using RedInvasionLP.Items.Game.Sprites;
using Quasar.Structures;
using System.ComponentModel;
using RedInvasionLP.Logic.Stage;


namespace RedInvasionLP.Logic
{
    partial class CarePackageDefinition
    {
        [Category(PropertyCategories.Misc), TypeConverter(typeof(ReflectionConverter)), Editor(typeof(CarePackageEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Desc
        {
            get
            {
                // TimeSpan ticks are 100 ns, so Time is read as milliseconds; 7500 shows as
                // 00:00:07.5000000.
                return string.Format("{0} @ {1}", CarePackageType, new TimeSpan(10000*Time).ToString());

            }
            set
            {

            }
        }
    }
}
