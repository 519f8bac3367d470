// Stand-in for XMLConfigLibrary's configuration items: the base of the node classes and a plain
// collection of them. Add checks no type.
using System;
using System.Collections;

namespace XMLConfigLibrary
{
    public class ConfigItem
    {
    }

    public class ConfigItemCollection : CollectionBase
    {
        /// <summary>The item type is taken and not checked.</summary>
        public ConfigItemCollection(Type itemType)
        {
        }

        public int Add(ConfigItem item)
        {
            return List.Add(item);
        }

        public void Remove(ConfigItem item)
        {
            List.Remove(item);
        }
    }
}
