/*
 * Wraps a StatsEventData and stores named values in its string, integer and boolean dictionaries.
 * Time and Component are kept as string entries, with DateTime values turned into timestamp
 * strings on write and parsed back on read. Each AddProperty call first drops any existing entry
 * under that name, then adds the new one.
 */
using System;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.DateTimeExtensions;

namespace WELVALIA.Services.Shared.Statistics
{
    public abstract class StatsEvent
    {
        /// <summary>
        /// Every property read and write, including Time and Component, goes through this object.
        /// </summary>
        private readonly StatsEventData _data;

        private const string TimeKey = "time";
        private const string ComponentKey = "component";

        public DateTime Time
        {
            // Reads the stored timestamp string and parses it back. The setter uses the DateTime
            // overload of AddProperty.
            get { return ((string) GetProperty(TimeKey)).ToStatsTimestamp(); }
            set { AddProperty(TimeKey, value); }
        }

        public string Component
        {
            get { return (string)GetProperty(ComponentKey); }
            private set { AddProperty(ComponentKey, value); }
        } 

        public string Id
        {
            get { return _data.Id; }
            protected set { _data.Id = value; }
        }

        public StatsEventData EventData { get { return _data; }} 

        /// <summary>
        /// A new event gets its name, component, current local time and an Id of the form
        /// name_component, for example daily_alrilix_statistics_Core.
        /// </summary>
        protected StatsEvent(string eventName, string component)
        {
            _data = new StatsEventData { Name = eventName };
            Component = component;
            Time = DateTime.Now;
            Id = eventName + "_" + component;
        }

        /// <summary>
        /// Wraps existing data as it is, without setting Component, Time or Id.
        /// </summary>
        protected StatsEvent(StatsEventData eventData)
        {
            _data = eventData;
        }

        /// <summary>
        /// Lookup order is string, then integer, then boolean, and the first match wins. Integers
        /// and booleans come back boxed, and a missing name gives null.
        /// </summary>
        protected object GetProperty(string name)
        {
            if (_data.StringProperties.ContainsKey(name))
                return _data.StringProperties[name];
            
            if (_data.IntegerProperties.ContainsKey(name))
                return _data.IntegerProperties[name];
            
            if (_data.BooleanProperties.ContainsKey(name))
                return _data.BooleanProperties[name];

            return null;
        }

        protected T GetPropertyAsEnum<T>(string name)
        {
            return ((string) GetProperty(name)).GetEnumFromStringValue<T>();
           
        }

        protected bool RemoveProperty(string name)
        {
            // The || operators short-circuit, so removal stops at the first dictionary that held
            // the name. The result is false if no dictionary held it.
            return _data.StringProperties.Remove(name) ||
                   _data.IntegerProperties.Remove(name) ||
                   _data.BooleanProperties.Remove(name);
        }

        public void AddProperty(string name, string value)
        {
            RemoveProperty(name);

            // Null or empty strings are not stored, so afterwards the name is absent and
            // GetProperty returns null.
            if (!string.IsNullOrEmpty(value))
                _data.StringProperties.Add(name, value);
        }

        public void AddProperty(string name, int value)
        {
            RemoveProperty(name);

            _data.IntegerProperties.Add(name, value);
        }

        public void AddProperty(string name, bool value)
        {
            RemoveProperty(name);

            _data.BooleanProperties.Add(name, value);
        }

        public void AddProperty(string name, DateTime value)
        {
            AddProperty(name, value.ToStatsTimestamp());
        }
    }
}
