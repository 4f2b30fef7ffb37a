/*
 * Holds named float and bool settings. A float var raises its change event only when an assignment
 * changes the value, and a group forwards each member's change along with that member, so one
 * handler can watch several vars.
 */
using System;

namespace Carbon.Core
{
    public class ConfigFloatVar
    {
        private float mValue;

        public ConfigFloatVar(string name, float value)
        {
            Name = name;
            mValue = value;
        }

        public event Action ActionIfChanged;

        public string Name { get; }

        public float Value
        {
            get => mValue;
            set
            {
                // The comparison is exact, so setting 1.5 twice raises the event once.
                if (mValue != value)
                {
                    mValue = value;
                    ActionIfChanged?.Invoke();
                }
            }
        }
    }

    public class ConfigFloatVarGroup
    {
        public ConfigFloatVarGroup(params ConfigFloatVar[] vars)
        {
            foreach (var configVar in vars)
            {
                // Each lambda captures its own member, so the group reports the var that changed.
                var member = configVar;
                member.ActionIfChanged += () => ActionIfChanged?.Invoke(member);
            }
        }

        // Raised with the member var that changed.
        public event Action<ConfigFloatVar> ActionIfChanged;
    }

    public class ConfigBoolVar
    {
        public ConfigBoolVar(string name, bool value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public bool Value { get; set; }
    }
}
