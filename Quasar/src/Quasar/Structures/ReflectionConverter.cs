using System.ComponentModel;

namespace Quasar.Structures
{
    /// <summary>
    /// Lets the editors expand an object to edit its public properties.
    /// </summary>
    public class ReflectionConverter : ExpandableObjectConverter
    {
    }
}
