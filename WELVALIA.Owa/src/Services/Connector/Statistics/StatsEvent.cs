/*
 * Wraps a StatsEventData record in typed accessors and keeps each named property in one of three
 * dictionaries: strings, integers or booleans. A derived event either builds new data, where the
 * constructor stamps component, host name, current time and an Id, or wraps existing data as it
 * is. Times and enum values are stored as strings and converted back when read.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.DateTimeExtensions;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Services.Connector.Statistics
{
    public abstract class StatsEvent
    {
        private const string MachineNameKey = "machine_name";
        private const string TimeKey = "time";
        private const string ComponentKey = "component";

        private readonly StatsEventData _data;
        
        public string MachineName
        {
            get { return (string) GetProperty(MachineNameKey); }
            set { AddProperty(MachineNameKey, value); }
        }

        public DateTime Time
        {
            get
            {
                // Time is stored as a string through the DateTime overload of AddProperty, so it
                // is parsed back with ToStatsTimestamp here.
                var timestamp = (string) GetProperty(TimeKey);

                return timestamp.ToStatsTimestamp();
            }
            set { AddProperty(TimeKey, value); }
        }

        public WelvaliaComponents Component
        {
            get { return GetPropertyAsEnum<WelvaliaComponents>(ComponentKey); }
            // The enum is stored as its string value and read back through GetPropertyAsEnum.
            private set { AddProperty(ComponentKey, value.GetStringValue()); }
        }

        public string Id
        {
            get { return _data.Id; }
            protected set { _data.Id = value; }
        }

        public StatsEventData EventData
        {
            get { return _data; }
        }

        protected StatsEvent(string eventName, WelvaliaComponents component)
        {
            _data = new StatsEventData {Name = eventName};
            Component = component;
            MachineName = NetworkProperties.HostName;
            Time = DateTime.Now;
            // Id joins the event name and the component's string value, so "Start" with a
            // component whose string value is "Web" gives "Start_Web".
            Id = eventName + "_" + component.GetStringValue();
        }

        protected StatsEvent(StatsEventData eventData)
        {
            // Nothing is stamped here; all properties come from the supplied data.
            _data = eventData;
        }

        /// <summary>
        /// Looks in strings, then integers, then booleans, and the first match wins. It returns
        /// null when no dictionary holds the name.
        /// </summary>
        protected Object GetProperty(string name)
        {
            if (_data.StringProperties.ContainsKey(name))
            {
                return _data.StringProperties[name];
            }
            if (_data.IntegerProperties.ContainsKey(name))
            {
                return _data.IntegerProperties[name];
            }
            if (_data.BooleanProperties.ContainsKey(name))
            {
                return _data.BooleanProperties[name];
            }
            return null;
        }

        protected T GetPropertyAsEnum<T>(string name)
        {
            var value = (string)GetProperty(name);
            return value.GetEnumFromStringValue<T>();
        }

        protected bool RemoveProperty(string name)
        {
            // The || stops at the first dictionary that removed the name and returns true; it
            // returns false when no dictionary held it.
            return _data.StringProperties.Remove(name) || _data.IntegerProperties.Remove(name) ||
                   _data.BooleanProperties.Remove(name);
        }

        protected void AddProperty(string name, string value)
        {
            // Removing first lets a name change type and keeps Dictionary.Add from throwing on a
            // duplicate key.
            RemoveProperty(name);
            _data.StringProperties.Add(name, value);
        }

        protected void AddProperty(string name, int value)
        {
            RemoveProperty(name);
            _data.IntegerProperties.Add(name, value);
        }

        protected void AddProperty(string name, bool value)
        {
            RemoveProperty(name);
            _data.BooleanProperties.Add(name, value);
        }

        protected void AddProperty(string name, DateTime value)
        {
            AddProperty(name, value.ToStatsTimestamp());
        }

    }
}
