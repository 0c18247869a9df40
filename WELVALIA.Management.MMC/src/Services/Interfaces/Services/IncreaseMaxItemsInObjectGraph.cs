/*
 * Attribute carrying an object-graph item limit, 134217728 by default.
 */
using System;

namespace WELVALIA.Services.Interfaces.Services
{
    public class IncreaseMaxItemsInObjectGraph : System.Attribute
    {
        public int Limit = 1024 * 1024 * 128;
    }
}
