/*
 * Wraps a StatsEventData record and stores named values in its separate string, integer and
 * boolean dictionaries. AddProperty clears a name from every dictionary before storing it, so the
 * name ends up in at most one of them. Time and Component are stored under fixed keys, with Time
 * kept as a timestamp string. Derived events either build a fresh record from an event name and
 * component, or wrap an existing record.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Utilities.DateTimeExtensions;
using System.Reflection;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Shared.Statistics
{
    public abstract class StatsEvent
    {
        private readonly StatsEventData _data;

        private const string TimeKey = "time";

        private const string ComponentKey = "component";

        public DateTime Time
        {
            get
            {
                // Casts the stored value to string, which throws InvalidCastException if that key
                // holds an integer or boolean.
                return ((string)this.GetProperty(StatsEvent.TimeKey)).ToStatsTimestamp();
            }
            set
            {
                this.AddProperty(StatsEvent.TimeKey, value);
            }
        }

        public string Component
        {
            get
            {
                return (string)this.GetProperty(StatsEvent.ComponentKey);
            }
            private set
            {
                this.AddProperty(StatsEvent.ComponentKey, value);
            }
        }

        public string Id
        {
            get
            {
                return this._data.Id;
            }
            protected set
            {
                this._data.Id = value;
            }
        }

        public StatsEventData EventData
        {
            get
            {
                return this._data;
            }
        }

        /// <summary>
        /// _data must exist before the property setters run, because they write into its
        /// dictionaries. For example, ("login", "Core") gives Id "login_Core", stamped with the
        /// current local time.
        /// </summary>
        protected StatsEvent(string eventName, string component)
        {
            this._data = new StatsEventData
            {
                Name = eventName
            };
            this.Component = component;
            this.Time = DateTime.Now;
            this.Id = eventName + "_" + component;
        }

        /// <summary>
        /// The component's member name is the component text, e.g. "Core".
        /// </summary>
        protected StatsEvent(string eventName, WelvaliaComponents component)
            : this(eventName, component.ToString())
        {
        }

        /// <summary>
        /// Wraps the record as is, setting no time, component or Id; later property writes change
        /// that same record.
        /// </summary>
        protected StatsEvent(StatsEventData eventData)
        {
            this._data = eventData;
        }

        /// <summary>
        /// Checks the string, integer and boolean dictionaries in that order and returns the first
        /// match boxed, or null if the name is absent from all three.
        /// </summary>
        protected object GetProperty(string name)
        {
            if (this._data.StringProperties.ContainsKey(name))
            {
                return this._data.StringProperties[name];
            }
            if (this._data.IntegerProperties.ContainsKey(name))
            {
                return this._data.IntegerProperties[name];
            }
            if (this._data.BooleanProperties.ContainsKey(name))
            {
                return this._data.BooleanProperties[name];
            }
            return null;
        }

        protected T GetPropertyAsEnum<T>(string name)
        {
            return WELVALIA.Services.Interfaces.StringEnums.StringEnums.GetEnumFromStringValue<T>((string)this.GetProperty(name));
        }

        protected bool RemoveProperty(string name)
        {
            // The || stops at the first dictionary that removes the name, which is enough because
            // AddProperty keeps each name in a single dictionary.
            return this._data.StringProperties.Remove(name) || this._data.IntegerProperties.Remove(name) || this._data.BooleanProperties.Remove(name);
        }

        public void AddProperty(string name, string value)
        {
            this.RemoveProperty(name);
            // A null or empty string only removes the name, so GetProperty then returns null for
            // it.
            if (!string.IsNullOrEmpty(value))
            {
                this._data.StringProperties.Add(name, value);
            }
        }

        public void AddProperty(string name, int value)
        {
            this.RemoveProperty(name);
            this._data.IntegerProperties.Add(name, value);
        }

        public void AddProperty(string name, bool value)
        {
            this.RemoveProperty(name);
            this._data.BooleanProperties.Add(name, value);
        }

        public void AddProperty(string name, DateTime value)
        {
            this.AddProperty(name, value.ToStatsTimestamp());
        }
    }
}
