using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Core.SettingsAccess
{
    // The collection is used in SerializationComplexType60 and thus **MUST NOT BE CHANGED**. If there is a need for additional
    // fields, please consider all backward and forward compatibility issues:
    /* Changes to the settings must be done with care. (Basically:
       Do not remove fields, do not change fields, only add new
     */
    class DefaultUserConfigWithHistorySerialzable
    {
        public class Item
        {
            public DateTime ValidFrom;
            public DefaultUserConfig DefaultUserConfig;
        }
        public List<Item> Items = new List<Item>();
    }
}
