using System;
using UnityEngine;

namespace ReignsModels
{
    /// <summary>
    /// Resource container class that holds all information regarding scores in-game
    /// of the faction support scores.
    /// </summary>
    [System.Serializable]
    public class Resource
    {
        // Properties
        public string Name { get; private set; }
        public int Value { get; private set; }

        // Callbacks
        private Action<Resource> onUpdateCb;

        private int minValue;
        private int maxValue;

        /// <summary>
        /// The starting value is not clamped. A value outside minValue..maxValue stays as given
        /// until the first ModifyResource or SetResource call.
        /// </summary>
        public Resource(string name, int value, int minValue = 0, int maxValue = 100)
        {
            Name = name;
            Value = value;
            this.minValue = minValue;
            this.maxValue = maxValue;
        }
        
        /// <summary>
        /// Copies the name, value and bounds but not the callbacks, so the copy starts with no
        /// listeners.
        /// </summary>
        public Resource(Resource resource)
        {
            Name = resource.Name;
            Value = resource.Value;
            this.minValue = resource.minValue;
            this.maxValue = resource.maxValue;
        }
        

        /// <summary>
        /// Registers the callback function to call upon the resource was update. This method might be reluctant
        /// but I didn't want to create a variable for each and every resource, so this is the next best thing.
        /// </summary>
        /// <param name="newCallbackOnUpdate">The new callback function to call</param>
        public void RegisterOnUpdateCb(Action<Resource> newCallbackOnUpdate)
        {
            onUpdateCb += newCallbackOnUpdate;
        }

        /// <summary>
        /// Removing a callback that was never registered does nothing. If it was added twice, only
        /// one copy is removed.
        /// </summary>
        public void UnregisterOnUpdateCb(Action<Resource> newCallbackOnUpdate)
        {
            onUpdateCb -= newCallbackOnUpdate;
        }

        /// <summary>
        /// Method that modifies the resource's value
        /// </summary>
        /// <param name="resourceModifier">The amount that will be added to effect the resource.</param>
        public void ModifyResource(int resourceModifier)
        {
            // The sum is clamped afterwards, so any excess is lost. For example, 90 + 25 in 0..100
            // gives 100. The addition is unchecked, so a huge modifier can wrap around before the
            // clamp.
            Value += resourceModifier;

            Value = Mathf.Clamp(Value, minValue, maxValue);

            // Listeners are notified on every call, even when clamping leaves the value unchanged.
            if (onUpdateCb != null)
            {
                onUpdateCb(this);
            }
        }

        /// <summary>
        /// Method that sets the value of the resource
        /// </summary>
        /// <param name="resourceValue"></param>
        public void SetResource(int resourceValue)
        {
            Value = resourceValue;

            Value = Mathf.Clamp(Value, minValue, maxValue);
            
            if (onUpdateCb != null)
            {
                onUpdateCb(this);
            }
        }

        public bool IsLimitReached()
        {
            // Both bounds count as reached. In 0..100 this is true at 0 or at 100, and also for an
            // unclamped starting value outside the range.
            return Value >= maxValue || Value <= minValue;
        }

    }
}
