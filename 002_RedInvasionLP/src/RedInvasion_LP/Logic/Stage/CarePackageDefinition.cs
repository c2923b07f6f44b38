using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using RedInvasionLP.Items.Game;
using RedInvasionLP.Items.Game.Sprites;
using Quasar.Structures;
using System.ComponentModel;


namespace RedInvasionLP.Logic.Stage
{
    class CarePackageDefinition
    {
        [Category(PropertyCategories.Data)]
        public CarePackages CarePackageType { get; set; }
        [Category(PropertyCategories.Data)]
        public int Time { get; set; }

        [Category(PropertyCategories.Misc), TypeConverter(typeof(ReflectionConverter)), Editor(typeof(CarePackageEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Desc
        {
            get
            {
                return string.Format("{0} @ {1}", CarePackageType, new TimeSpan(10000*Time).ToString());

            }
            set
            {

            }
        }
    }
}
